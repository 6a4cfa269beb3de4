/*
 * Runs a local multiplayer round. Pressing Return, Space or a joystick's button 7 adds a player
 * bound to that input device, spawns the prefab at a random point and re-splits the screen among
 * up to four cameras. Any join while no round is running first starts a round, which resets the
 * clock and re-enables and respawns the players already listed. While running, each frame counts
 * dead players, derives the time left from the player count, updates both timer texts, ends the
 * round on time-out or when every player is dead, and feeds each device's axes to its
 * PlayerController. While not running, every player's input is zeroed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NewtonVR;

public class PlayerManager : MonoBehaviour {

    public GameObject playerPrefab;

    public Text timerText;
    public Text VRtimerText;

    /// <summary>
    /// One entry per joined device; the shown code only adds entries, and list order sets each
    /// player's viewport in rectifyViewScreen.
    /// </summary>
    List<PlayerMeta> players = new List<PlayerMeta>();

    /// <summary>
    /// True from startGame until a win; while false, Update skips activeLoop and zeroes all input.
    /// </summary>
    bool running;

    float startTime = -1;

    /// <summary>
    /// Round length in seconds is baseTime + addTime × player count, so a mid-round join extends
    /// the deadline; with defaults and 2 players that is 60 + 90 = 150.
    /// </summary>
    public int baseTime = 60;
    public int addTime = 45;

    /// <summary>
    /// Ties a spawned player to its input; controllerNum is the joystick number 1–4 for CONTROLLER
    /// and 0 for both keyboard schemes.
    /// </summary>
    class PlayerMeta {
        public const int CONTROLLER = 1;
        public const int ARROWS = 2;
        public const int WASD = 3;

        public GameObject gameObject;
        public int controllerType;
        public int controllerNum;
    }

    void Start () {

    }
	
    /// <summary>
    /// Runs from addPlayer before the new entry is added, so only earlier players are respawned
    /// here; the newcomer is spawned in addPlayer.
    /// </summary>
    void startGame() {
        startTime = Time.time;

        timerText.enabled = true;

        running = true;

        for(int i = 0; i < players.Count; i++) {
            players[i].gameObject.GetComponent<PlayerController>().enablePlayer();
            players[i].gameObject.transform.position = getSpawnPosition();
            players[i].gameObject.transform.rotation = Quaternion.identity;
        }
    }

    void activeLoop() {

        int deadCount = 0;

        foreach(PlayerMeta player in players) {
            if(player.gameObject.GetComponent<PlayerController>().isDead()) {
                deadCount++;
            }
        }

        // Example: started at t=10 with 3 players gives a deadline of 10 + 60 + 135 = 205, so at
        // t=100 timeLeft is 105.
        float timeLeft = (startTime + baseTime + (addTime * players.Count)) - Time.time;

        if (timeLeft > 0) {
            // 105 gives minutes 1 and seconds 45, shown as "01:45"; under a minute the fractional
            // form is used, such as "42.37".
            int minutes = ((int)timeLeft) / 60;
            float seconds = timeLeft % 60;

            string str = "TIME LEFT: ";
            if (minutes > 0) {
                str += minutes.ToString("00") + ":" + ((int)seconds).ToString("00");
            } else {
                str += seconds.ToString("00.00");
            }

            timerText.text = str;

            VRtimerText.text = "Players " + (players.Count - deadCount) + "/" + players.Count + " left" + "\n" + str;

        } else {
            // Time-out is tested before the death count, so if both happen in the same frame the
            // players win.
            timerText.text = "PLAYERS WIN";
            VRtimerText.text = "Players " + (players.Count - deadCount) + "/" + players.Count + " left" + "\n" + "PLAYERS WIN";
            running = false;

            return;
        }

        // Is the party over
        if (deadCount >= players.Count) {
            timerText.text = "VR PLAYER WINS";
            VRtimerText.text = "Players " + (players.Count - deadCount) + "/" + players.Count + " left" + "\n" + "VR PLAYER WINS";
            running = false;

            return;
        }

        // The last 60 seconds turn both texts red.
        if(timeLeft < 60) {
            timerText.color = Color.red;
            VRtimerText.color = Color.red;
        } else {
            timerText.color = Color.white;
            VRtimerText.color = Color.white;
        }


        for(int i = 0; i < players.Count; i++) {
            PlayerController player = players[i].gameObject.GetComponent<PlayerController>();

            if (players[i].controllerType == PlayerMeta.CONTROLLER) {
                int num = players[i].controllerNum;

                // For controllerNum 2 this reads "joystick 2 button 0", and the axes below are
                // named like "Joy2Y".
                if (Input.GetKeyDown("joystick " + num + " button 0")) {
                    player.jump();
                }


                // Every scheme passes vertical, horizontal, then the two look axes in the same
                // order.
                player.setInput(Input.GetAxis("Joy" + num + "Y"), Input.GetAxis("Joy" + num + "X"), Input.GetAxis("Joy" + num + "Look"), Input.GetAxis("Joy" + num + "LookY"));
            }else if(players[i].controllerType == PlayerMeta.ARROWS) {
                if (Input.GetKeyDown(KeyCode.Space)) {
                    player.jump();
                }

                player.setInput(Input.GetAxis("VerticalArrows"), Input.GetAxis("HorizontalArrows"), Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
            }else if(players[i].controllerType == PlayerMeta.WASD) {
                if (Input.GetKeyDown(KeyCode.LeftShift)) {
                    player.jump();
                }

                player.setInput(Input.GetAxis("VerticalWASD"), Input.GetAxis("HorizontalWASD"), Input.GetAxis("LookWASD"), Input.GetAxis("LookYWASD"));
            }
        }

    }

	// Update is called once per frame
	void Update () {

        if (running) {
            activeLoop();
        }

        // activeLoop may have just cleared running, so input is zeroed in the same frame the round
        // ends.
        if (!running) {
            for (int i = 0; i < players.Count; i++) {
                PlayerController player = players[i].gameObject.GetComponent<PlayerController>();
                player.setInput(0, 0, 0, 0);
            }
        }

        if(Input.GetKeyDown(KeyCode.Return)) {
            addPlayer(PlayerMeta.ARROWS, 0);
        }
        if (Input.GetKeyDown(KeyCode.Space)) {
            addPlayer(PlayerMeta.WASD, 0);
        }

        // Joysticks 1 to 4 join with button 7 as CONTROLLER players numbered by their joystick.
        for (int i = 1; i <= 4; i++) {
            if(Input.GetKeyDown("joystick " + i + " button 7")) {
                addPlayer(PlayerMeta.CONTROLLER, i);
            }
        }

    }

    /// <summary>
    /// A repeated join from the same type and number adds nothing, though it still starts a new
    /// round if none is running.
    /// </summary>
    void addPlayer(int controllerType, int controllerNum) {

        if (!running) {
            startGame();
        }

        foreach (PlayerMeta player in players) {
            if (player.controllerType == controllerType && player.controllerNum == controllerNum) {
                return;
            }
        }

        Vector3 pos = getSpawnPosition();

        GameObject obj = Instantiate(playerPrefab, pos, Quaternion.identity);

        PlayerMeta meta = new PlayerMeta();

        meta.gameObject = obj;
        meta.controllerType = controllerType;
        meta.controllerNum = controllerNum;

        players.Add(meta);

        // Viewports are recomputed after every successful join.
        rectifyViewScreen();
    }

    Vector3 getSpawnPosition() {
        // The integer overload of Random.Range excludes its maximum, so x and z fall in -500..499,
        // at a fixed height of 10.
        return new Vector3(Random.Range(-500, 500), 10, Random.Range(-500, 500));
    }

    /// <summary>
    /// Sets normalized viewport rects on each player's child "Camera": one fills the screen, two
    /// split top and bottom, three take the top two quadrants and bottom-left, four take all
    /// quadrants; a fifth player leaves the layout unchanged.
    /// </summary>
    void rectifyViewScreen() {
        if(players.Count == 1) {
            players[0].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
        } else if (players.Count == 2) {
            players[0].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0.5f, 1, 0.5f);
            players[1].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0, 1, 0.5f);
        } else if(players.Count == 3) {
            players[0].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0.5f, 0.5f, 0.5f);
            players[1].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
            players[2].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 0.5f);
        }else if(players.Count == 4) {
            players[0].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0.5f, 0.5f, 0.5f);
            players[1].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
            players[2].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 0.5f);
            players[3].gameObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 0.5f);
        }
    }
}
