/*
 * Controls the alpha of the Image on the object named "ScreenFader". Start and every level load
 * set it opaque and fade it out over fadeTime. The coroutines and the distance methods all write
 * the shared color field and change only its alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenFadeController : MonoBehaviour {
    public float fadeTime;
    [HideInInspector]
    public bool isFading = false;

    private GameObject screenFader;
    private Color color;

    private Image screenFaderIMG;


    void OnEnable () {
        // Looked up here so Start can read its Image.
        screenFader = GameObject.Find("ScreenFader");
 
    }
    // Use this for initialization
    void Start () {
        screenFaderIMG = screenFader.GetComponent<Image>();

        color = screenFaderIMG.color;
        color.a = 1;
        screenFaderIMG.color = color;

        StartCoroutine(FadeOutBlack(fadeTime));
    }

    void OnLevelWasLoaded () {
        
        color = screenFaderIMG.color;
        color.a = 1;
        screenFaderIMG.color = color;

        StartCoroutine(FadeOutBlack(fadeTime));
    }
    public IEnumerator FadeInBlack (float t) {
        float elapsedTime = 0f;
        isFading = true;
        while (elapsedTime < t) {
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
            // With t=2 and 0.5 s elapsed alpha is 0.25; the clamp caps it at 1 when the last frame
            // overshoots t.
            color.a = Mathf.Clamp01(elapsedTime / t);
            screenFaderIMG.color = color;
        }
        isFading = false;
    }

    public IEnumerator FadeOutBlack (float t) {
        float elapsedTime = 0f;
        isFading = true;
        while (elapsedTime < t) {
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
            color.a = 1 - Mathf.Clamp01(elapsedTime / t);
            screenFaderIMG.color = color;
        }
        isFading = false;
    }

    public void FadeInBlackOnDistance (float dist, float fullyFadedDist) {
        // dist 3 with fullyFadedDist 6 gives alpha 0.5; any dist at or beyond 6 gives full cover.
        color.a = Mathf.Clamp01(dist/fullyFadedDist);
        Debug.Log("color.a = " + color.a);
        screenFaderIMG.color = color;
    }

    public void FadeOutBlackOnDistance (float dist, float fullyFadedDist) {
        color.a = 1 - Mathf.Clamp01(dist/fullyFadedDist);
        screenFaderIMG.color = color;
    }
}
