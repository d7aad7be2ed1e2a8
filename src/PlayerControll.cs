/*
 * Runs the local player's controls and HUD. Start works out weapon damage, spread, clip size and
 * reload time from saved upgrade levels and the chosen character. Update then keeps the FPS and
 * send-rate readouts current, eases the health bar and, once the game has started, reads input and
 * drives the player. HandleInput writes the static move_dir and look_dir and sets a will_shot
 * flag. SendData applies these to the character, the first child of me_gameObject, and turns a
 * pending shot into a "Shot" RPC. Clip and reload counters are shared by firing, the manual reload
 * button and Die, and the RPC methods keep kill, death and player lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

//the class "PlayerControll" is used to controll the interface of each player and to manage his data
public class PlayerControll : MonoBehaviour
{
    /// <summary>
    /// Root object of the local player; its child 0 is the body that SendData moves, rotates and
    /// fires from.
    /// </summary>
    public static GameObject me_gameObject;
    /// <summary>
    /// Filled in step with player_real by SetPlayerAndName, so one index refers to the same player
    /// in both lists; nothing here removes entries.
    /// </summary>
    public static List <string> player_name = new List <string> ();
    public static List <GameObject> player_real = new List <GameObject> ();
    /// <summary>
    /// Becomes true once any SetPlayerAndName call reports loaded_, and is not reset here.
    /// </summary>
    public static bool loaded = false;

    /// <summary>
    /// Copied every frame from GameHandlerAll; me_live_current eases toward it and both are read by
    /// PlayerSynchronization when sending.
    /// </summary>
    public static float me_live = 100f;
    public static float me_live_current = 100f;
    /// <summary>
    /// Written by HandleInput and consumed by SendData in the same frame.
    /// </summary>
    public static Vector3 move_dir = Vector3.zero;
    public static Vector3 look_dir = Vector3.zero;
    /// <summary>
    /// Base movement speed, raised in Start by the character's speed stat.
    /// </summary>
    public static float speed = 3.5f;
    /// <summary>
    /// Incremented by PlayerSynchronization on each send; Update turns it into a per-second count.
    /// </summary>
    public static float pings = 0f;

    public ButtonControll button_run;
    public ButtonControll button_shot;
    public Text text_kills;
    public Text text_deaths;
    public Text text_kd;
    public Text text_fps;
    public Text text_ping;
    public Text text_reloading;
    public Button clip_size_manual;
    [HideInInspector] public float kills;
    float deaths;
    float kd;
    /// <summary>
    /// Unscaled time of the last shot, used for the automatic-fire interval.
    /// </summary>
    float last_shot;
    /// <summary>
    /// Aim held for 0.25 s after aim input stops, so the character does not snap back to its
    /// movement direction.
    /// </summary>
    Vector3 last_look_dir = Vector3.zero;

    public GameObject player_light_prefab;
    Transform player_light;

    bool loadedAssets = false;
    /// <summary>
    /// Set while the shot joystick is deflected, so that releasing it fires one shot for weapons
    /// other than 2.
    /// </summary>
    bool dontZeroShot = false;
    bool will_shot;
    /// <summary>
    /// Frame count and start of the current 2-second FPS averaging window.
    /// </summary>
    float times, last_time;
    float fps;
    float last_time_sendrate, sendrate;
    public static int damage_character = 1, speed_character = 1, health_character = 1;
    int damage;
    float precision;
    /// <summary>
    /// clip_size_current counts rounds left and is refilled to clip_size whenever a reload starts.
    /// </summary>
    int clip_size, clip_size_current;
    /// <summary>
    /// The weapon is reloading while reload_time_current is below reload_time; setting it to 0
    /// starts a full reload.
    /// </summary>
    float reload_time, reload_time_current;
    /// <summary>
    /// Sign of the alpha change that makes the reloading text pulse.
    /// </summary>
    float fac_reloading = 1f;
    float last_move_shot_button;
    bool wasPressedShotButton;

    //start of game
    void Start()
    {
        // Defaults the aim to +z so the LookAt call in SendData has a direction before any input
        // arrives.
        look_dir = new Vector3 (0f, 0f, 1f);

        #region calculate values of weapon-betweens
        // Upgrade levels are capped at 10 from above only. For example, weapon 0 at level 4 gives
        // damage RoundToInt(6.6 + 8) = 15, precision 8, clip 27 and reload 1.6 s; at level 10 the
        // reload is 1.0 s.
        if (GameControll.weapon == 0) { //normal rifle
            damage = Mathf.RoundToInt(6.6f + GetIntMax (MyPlayerPrefs.GetInt ("DamageWeapon0"), 10) * 2);
            precision = 12 - GetIntMax (MyPlayerPrefs.GetInt ("PrecisionWeapon0"), 10);
            clip_size = 15 + GetIntMax (MyPlayerPrefs.GetInt ("ClipSizeWeapon0"), 10) * 3;
            reload_time = 2f - GetIntMax (MyPlayerPrefs.GetInt ("ReloadTimeWeapon0"), 10) / 10f;
        }
        else if (GameControll.weapon == 1) { //sniper rifle
            damage = Mathf.RoundToInt(14.6f + GetIntMax (MyPlayerPrefs.GetInt ("DamageWeapon1"), 10) * 2);
            precision = 10 - GetIntMax (MyPlayerPrefs.GetInt ("PrecisionWeapon1"), 10);
            clip_size = 20 + GetIntMax (MyPlayerPrefs.GetInt ("ClipSizeWeapon1"), 10) * 3;
            reload_time = 2f - GetIntMax (MyPlayerPrefs.GetInt ("ReloadTimeWeapon1"), 10) / 10f;
        }
        else if (GameControll.weapon == 2) { //techno gun
            // At level 10 this weapon gives damage RoundToInt(4.6 + 13) = 18 and a 100-round clip.
            damage = Mathf.RoundToInt(4.6f + GetIntMax (MyPlayerPrefs.GetInt ("DamageWeapon2"), 10) * 1.3f);
            precision = 14 - GetIntMax (MyPlayerPrefs.GetInt ("PrecisionWeapon2"), 10);
            clip_size = 40 + GetIntMax (MyPlayerPrefs.GetInt ("ClipSizeWeapon2"), 10) * 6;
            reload_time = 2f - GetIntMax (MyPlayerPrefs.GetInt ("ReloadTimeWeapon2"), 10) / 10f;
        }
        #endregion

        #region difference betweens the statistic of the characters
        // Character stats are looked up by the saved "Skin" index and capped at 10.
        damage_character = GetIntMax (GameControll.character_damage[MyPlayerPrefs.GetInt("Skin")], 10);
        speed_character = GetIntMax (GameControll.character_speed[MyPlayerPrefs.GetInt("Skin")], 10);
        health_character = GetIntMax (GameControll.character_health[MyPlayerPrefs.GetInt("Skin")], 10);

        // Adds stat/20 of the damage and stat/40 of the speed. For example, damage 15 with stat 4
        // becomes 18, and speed 3.5 with stat 4 becomes 3.85.
        damage += Mathf.RoundToInt(damage * damage_character / 20f);
        speed += speed * speed_character / 40f;
        #endregion

        // Starts with a full clip, and with the reload counter equal to reload_time, meaning not
        // reloading.
        clip_size_current = clip_size;
        reload_time_current = reload_time;
    }
    /// <summary>
    /// Returns value_ capped at max_; lower values pass through unchanged.
    /// </summary>
    int GetIntMax (int value_, int max_) {
        if (value_ > max_)
            return max_;
        else
            return value_;
    }

    //update: every frame
    void Update()
    {
        #region when game started
        // Runs every frame while the game is on; LoadAssets does its work only on the first call.
        if (GameHandlerAll.game_started) {
            LoadAssets ();

            // On devices, the shot button is static and hidden in single-joystick mode and visible
            // in two-joystick mode.
            if (!Application.isEditor || Application.platform == RuntimePlatform.Android) {
                button_shot.isStatic = !GameControll.isTwoJoysticks;
                button_shot.gameObject.SetActive (!button_shot.isStatic);
            }
        }
        #endregion

        #region calculate fps
        // Averages 1/unscaledDeltaTime over a 2-second window. For example, frames of 0.016 s give
        // 62.5 each and show "FPS: 62".
        if (text_fps) {
            if (Time.unscaledTime - last_time > 2f) {
                fps = 0f;
                times = 0f;
                last_time = Time.unscaledTime;
            }
            times++;
            fps += 1f / Time.unscaledDeltaTime;

            float fps_mitel = fps / times;
            text_fps.text = "FPS: " + (int) fps_mitel;
        }
        #endregion

        #region calculate sended packets per second
        // Once per second, moves the count of sends into sendrate and shows it beside the
        // configured Network.sendRate.
        if (text_ping) {
            if (Time.unscaledTime - last_time_sendrate > 1f) {
                sendrate = pings;
                pings = 0f;
                last_time_sendrate = Time.unscaledTime;
            }
            text_ping.text = "Sendrate: " + (int) sendrate + " (" + Network.sendRate + ")";
        }
        #endregion

        #region calculate in-game me_live
        me_live = GetComponent <GameHandlerAll> ().me_live;
        #endregion

        #region reloading time
        // Reload time advances only while not paused, and is clamped so the equality checks
        // elsewhere mean the reload is done; the text shows only during a reload.
        if (Time.timeScale != 0 && text_reloading && GameHandlerAll.game_started) {
            reload_time_current += Time.unscaledDeltaTime;
            if (reload_time_current > reload_time)
                reload_time_current = reload_time;

            text_reloading.gameObject.SetActive (reload_time_current != reload_time);

            if (reload_time_current != reload_time) {
                // Alpha moves 2 per second and bounces between 0.4 and 1, so one half-pulse takes
                // 0.3 s.
                float fade_ = text_reloading.color.a;
                fade_ += 2f * Time.unscaledDeltaTime * fac_reloading;

                if (fade_ >= 1f) {
                    fade_ = 1f;
                    fac_reloading = -1f;
                }
                else if (fade_ <= 0.4f) {
                    fade_ = 0.4f;
                    fac_reloading = 1f;
                }

                text_reloading.color = new Color (1f, 0f, 0f, fade_);
            }
        }
        #endregion

        // During a pause last_shot moves forward with time, so the gap since the last shot is
        // unchanged when play resumes.
        if (Time.timeScale == 0)
            last_shot += Time.unscaledDeltaTime;
        else {
            #region calculate current health bar
            // Snaps within 0.25, otherwise lerps by 10·dt, about 16% of the gap per frame at 60
            // fps.
            if (Mathf.Abs (me_live - me_live_current) < 0.25f)
                me_live_current = me_live;
            else
                me_live_current = Mathf.Lerp (me_live_current, me_live, Time.unscaledDeltaTime * 10f);
            #endregion

            if (GameHandlerAll.game_started) {
                #region camera follow, be in 60 fps
                Camera.main.GetComponent <CameraFollow> ().UpdateNow ();
                #endregion

                #region set position of player-light
                if (player_light) {
                    if (me_gameObject)
                        player_light.position = me_gameObject.transform.position + Vector3.up;
                }
                #endregion

                #region handle input and send data
                // Input must come first, because SendData uses the move_dir, look_dir and
                // will_shot it has just set.
                HandleInput ();
                SendData ();

                // The clip indicator ends up showing rounds left over clip size (9 of 27 fills to
                // 0.333), or reload progress during a reload.
                float currentRef = clip_size_manual.transform.GetChild(0).GetComponent<Image> ().fillAmount;
                float value_ = Mathf.Lerp (currentRef, ((float) clip_size_current / (float) clip_size), Time.unscaledDeltaTime * 3f);
                value_ = (float) clip_size_current / (float) clip_size;
                if (reload_time_current != reload_time) {
                    value_ = Mathf.Lerp (currentRef, (reload_time_current / reload_time), Time.unscaledDeltaTime * 5f);
                    value_ = reload_time_current / reload_time;
                }

                clip_size_manual.transform.GetChild(0).GetComponent<Image> ().fillAmount = value_;

                // Manual reload through the selected ClipSize button refills the clip and starts
                // the reload partway, by the fraction of rounds left. For example, 9 of 27 with a
                // 1.6 s reload starts the counter at 0.533, so 1.067 s remain.
                if (reload_time_current == reload_time && EventSystem.current.currentSelectedGameObject == clip_size_manual.gameObject) {
                    reload_time_current = ((float) clip_size_current / (float) clip_size) * reload_time;
                    clip_size_current = clip_size;
                }
                #endregion 
            }
        }
    }

    /// <summary>
    /// Only sets a flag; the shot itself is made by SendData later in the same frame.
    /// </summary>
    void ShotNow () {
        will_shot = true;
    }

    #region send look- and movement-direction
    void SendData () {
        if (!me_gameObject)
            return;

        #region increase speed if player-mode is started and have the flag
        // Carrying the flag (fixedTo is the body) scales this frame's movement by 1.3. It does not
        // compound, because HandleInput reassigns move_dir every frame.
        if (FlagControll.fixedTo == me_gameObject.transform.GetChild (0).gameObject) {
            move_dir *= 1.3f;
        }
        #endregion

        // Velocity is set directly each frame, and the body turns toward a point 1000 units along
        // look_dir.
        me_gameObject.transform.GetChild(0).GetComponent <Rigidbody> ().velocity = move_dir * speed;
        me_gameObject.transform.GetChild(0).LookAt(me_gameObject.transform.GetChild(0).position + look_dir * 1000f);

        #region shot
        if (will_shot) {
            will_shot = false;

            if (me_gameObject) {
                Transform shot_start = me_gameObject.transform.GetChild (0);

                // Fires only if the body is active and no reload is running; otherwise the flag
                // has already been cleared and the shot is dropped.
                if (shot_start.gameObject.activeSelf && reload_time == reload_time_current) {
                    // Random spread of ±precision/104 on x and z. For example, precision 8 gives
                    // about ±0.077.
                    float precision_ = precision / 104f;
                    Vector3 extra_offset = new Vector3 (Random.Range (-precision_, precision_), 0f, Random.Range (-precision_, precision_));

                    // Direction runs from the body's child 2 toward child 3 plus the spread,
                    // normalized and scaled to length 6.
                    Vector3 shot_dir = (shot_start.GetChild(3).position + extra_offset - shot_start.GetChild(2).position).normalized * 6f;

                    bool destroy_on_not = true;
                    if (GameControll.weapon == 2)
                        destroy_on_not = false;

                    // Sent to all clients, with a freshly allocated view ID, the shooter's
                    // address, the damage and the destroy flag.
                    GetComponent <NetworkView> ().RPC ("Shot", RPCMode.All, shot_start.GetChild(2).position, shot_dir, 1, Network.AllocateViewID (), 
                        GameControll.ipAddress, damage, destroy_on_not);
                    last_shot = Time.unscaledTime;

                    // The last round refills the clip at once and restarts the reload from 0,
                    // which blocks firing for the full reload_time.
                    clip_size_current--;
                    if (clip_size_current <= 0) {
                        clip_size_current = clip_size;
                        reload_time_current = 0f;
                    }
                }
            }
        }
        #endregion
    }
    #endregion

    #region handle input: controllers and gyroscopes
    void HandleInput () {
        #region if in Editor
        // Desktop editor input. Keyboard axes are normalized so diagonals are not faster. Aim is
        // the mouse offset from screen centre, with x taken from mouse y and z from the negated
        // mouse x offset.
        if (Application.isEditor && Application.platform != RuntimePlatform.Android) {
            move_dir = new Vector3 (Input.GetAxisRaw ("Horizontal"), 0f, Input.GetAxisRaw ("Vertical")).normalized; //input of the keyboard, movement-direction
            look_dir = new Vector3 (InputControll.getMousePosition().y, 0f, Screen.width - InputControll.getMousePosition().x) - new Vector3 (Screen.height, 0f, Screen.width) / 2; //input of the mouse, look-direction

            //not "while current selected gameObject is the clip-size-manual-button" because then shot is doing nothing:
            if (EventSystem.current.currentSelectedGameObject != clip_size_manual.gameObject) {
                // Weapon 2 fires while the button is held, at most once per 2/24 s (12 per
                // second); other weapons fire once per click.
                if (GameControll.weapon == 2) {
                    if (InputControll.getMouse (0) && Time.unscaledTime - last_shot > 2f / 24f) //shot, if mouse-button-0 is pressed
                        ShotNow ();
                }
                else {
                    if (InputControll.getMouseDown (0)) //shot, if mouse-button-0 is pressed
                        ShotNow ();
                }
            }
        }
        #endregion
        #region if on Android
        else { //if on Android
            button_shot.isStatic = !GameControll.isTwoJoysticks;
            button_shot.gameObject.SetActive (!button_shot.isStatic);

            #region move-direction
            // Movement is the normalized run joystick. The same input rotated into aim axes and
            // scaled serves as the fallback look direction, so the character faces where it walks.
            Vector3 move_dir1 = new Vector3 (button_run.position.x, 0f, button_run.position.y).normalized;
            Vector3 move_dir2 = new Vector3 (button_run.position.y, 0f, -button_run.position.x) * 3.5f;

            move_dir = move_dir1;
            #endregion

            #region look-direction
            Vector3 look_dir1 = Vector3.zero;

            if (move_dir2 != Vector3.zero)
                look_dir1 = move_dir2;

            // With a static shot button, touches outside the run joystick aim. Weapon 2 fires
            // while a touch is held; other weapons fire when such a touch ends.
            if (button_shot.isStatic) {
                if (button_run.touchs_not_in_range.Count != 0) {
                    //not "while current selected gameObject is the clip-size-manual-button" because then shot is doing nothing:
                    if (EventSystem.current.currentSelectedGameObject != clip_size_manual.gameObject) {
                        if (GameControll.weapon == 2) {
                            if (Time.unscaledTime - last_shot > 2f / 24f)
                                ShotNow ();
                        }
                        else {
                            if (button_run.touch_not_in_range_end)
                                ShotNow ();
                        }
                    }

                    // The first such touch is mapped with the same axis swap and centring as the
                    // mouse, giving (y − h/2, 0, w/2 − x).
                    Vector3 look_dir1_1 = new Vector3 (button_run.touchs_not_in_range [0].y, 0f, -button_run.touchs_not_in_range [0].x);
                    look_dir1 = look_dir1_1 - new Vector3 (Screen.height / 2f, 0f, -Screen.width / 2f);
                    look_dir1 = look_dir1.normalized;

                    last_look_dir = look_dir1;
                    last_move_shot_button = Time.unscaledTime;
                }
                else if (Time.unscaledTime - last_move_shot_button < 0.25f)
                    look_dir1 = last_look_dir;
            }
            else {
                // In two-joystick mode, deflecting the shot joystick aims, and weapon 2 fires
                // while it is deflected. Other weapons fire once when it returns to zero, through
                // dontZeroShot.
                Vector3 look_dir2 = new Vector3 (button_shot.position.y, 0f, -button_shot.position.x) * 3.5f;
                if (look_dir2 != Vector3.zero) {
                    look_dir1 = look_dir2;
                    dontZeroShot = true;

                    last_move_shot_button = Time.unscaledTime;
                    last_look_dir = look_dir1;

                    //not "while current selected gameObject is the clip-size-manual-button" because then shot is doing nothing:
                    if (EventSystem.current.currentSelectedGameObject != clip_size_manual.gameObject) {
                        if (GameControll.weapon == 2 && Time.unscaledTime - last_shot > 2f / 24f)
                            ShotNow ();
                    }
                }
                else {
                    if (dontZeroShot) {
                        dontZeroShot = false;

                        //not "while current selected gameObject is the clip-size-manual-button" because then shot is doing nothing:
                        if (EventSystem.current.currentSelectedGameObject != clip_size_manual.gameObject) {
                            if (GameControll.weapon != 2)
                                ShotNow ();
                        }
                    }
                    if (Time.unscaledTime - last_move_shot_button < 0.25f)
                        look_dir1 = last_look_dir;
                }
            }

            // Eases the aim toward the target by 13·dt per frame; if there is no target, the aim
            // stays as it was.
            if (look_dir1 != Vector3.zero)
                look_dir = Vector3.Lerp (look_dir.normalized, look_dir1.normalized, Time.unscaledDeltaTime * 13f);
            #endregion
        }
        #endregion

        wasPressedShotButton = button_shot.isPressed;
    }
    #endregion

    /// <summary>
    /// Runs once and replaces the inspector references by looking up HUD objects by name, so each
    /// named object must exist in the scene.
    /// </summary>
    void LoadAssets () {
        if (!loadedAssets) {
            loadedAssets = true;

            button_run = GameObject.Find ("ButtonRun").GetComponent <ButtonControll> ();
            button_shot = GameObject.Find ("ButtonShot").GetComponent <ButtonControll> ();

            text_kills = GameObject.Find ("Kills").GetComponent <Text> ();
            text_deaths = GameObject.Find ("Deaths").GetComponent <Text> ();
            text_kd = GameObject.Find ("KD").GetComponent <Text> ();
            text_fps = GameObject.Find ("FPS").GetComponent <Text> ();
            text_ping = GameObject.Find ("Sendrate").GetComponent <Text> ();
            text_reloading = GameObject.Find ("Reloading").GetComponent <Text> ();
            text_reloading.text = "Reloading...";
            text_reloading.gameObject.SetActive (false);
            clip_size_manual = GameObject.Find ("ClipSize").GetComponent <Button> ();

            // The desktop editor uses keyboard and mouse, so the touch buttons are destroyed.
            if (Application.isEditor && Application.platform != RuntimePlatform.Android) {
                Destroy (button_run.gameObject);
                Destroy (button_shot.gameObject);
            }
            else {
                button_shot.isStatic = !GameControll.isTwoJoysticks;
            }
        }
    }

    #region functions of networking
    [RPC]
    public void Kill () {
        GameControll.my_kills++;
    }
    /// <summary>
    /// Dying refills the clip and starts a partial reload, using the same rule as the manual
    /// reload.
    /// </summary>
    [RPC]
    public void Die () {
        reload_time_current = ((float) clip_size_current / (float) clip_size) * reload_time;
        clip_size_current = clip_size;

        GameControll.my_deaths++;
    }

    /// <summary>
    /// With zero deaths, K/D equals kills (5 kills gives 5); otherwise it is kills/deaths (6 and 4
    /// give 1.5).
    /// </summary>
    [RPC]
    public void UpdateKD (float kills, float deaths) {
        this.kills = kills;
        this.deaths = deaths;

        if (this.deaths == 0)
            this.kd = this.kills;
        else
            this.kd = this.kills / this.deaths;

        text_kills.text = "Kills: " + this.kills;
        text_deaths.text = "Deaths: " + this.deaths;
        text_kd.text = "KD: " + this.kd;
    }

    /// <summary>
    /// Names the player after its address and appends it to both lists. Other players go to
    /// MiniMap.bots in team play when not on team 1, and to other_players otherwise.
    /// </summary>
    [RPC]
    public void SetPlayerAndName (NetworkViewID viewID, string ip_, string name_, bool loaded_, int weapon_, bool isTeam1_) {
        GameObject player = NetworkView.Find (viewID).gameObject;
        if (player) {
            player.name = "player: " + ip_;
        }
        player_real.Add (player);
        player_name.Add (name_);

        if (player != me_gameObject) {
            if (!GameControll.isFreePlay && !GameControll.isStoryPlay && !isTeam1_)
                MiniMap.bots.Add (player);
            else
                MiniMap.other_players.Add (player);
        }

        if (loaded_)
            loaded = true;
    }
    #endregion
}
