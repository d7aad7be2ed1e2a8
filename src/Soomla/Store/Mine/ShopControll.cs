/*
 * Drives the shop menu. Coins, owned and selected skins and weapons, and per-weapon upgrade levels
 * are kept in MyPlayerPrefs and mirrored into texts, fill bars and button scales. Start seeds
 * defaults and applies the stored selections, and LateUpdate eases the selected buttons toward
 * 1.3x each frame. PurchaseWithID sets prize and picks an item; if that item is unowned and
 * affordable, a yes/no dialog coroutine re-enters SetSkin or SetWeapon with buy=true to charge for
 * it and unlock it. The upgrade methods spend coins, then recompute prices and bars through
 * UpdatePrizes and UpdateImages.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Soomla.Store.Mine
{
	public class ShopControll : MonoBehaviour 
	{
		
		/// <summary>
		/// Menu depth read by LoadLevelManager: 2 and 1 each step back one level, and 0 leaves for
		/// LevelManager. It is written from outside through SetState.
		/// </summary>
		private int state;
		
		public Transform[] skins, weapons;
		/// <summary>
		/// Target scale per button: 1.3 for the selected entry, 1.0 otherwise. Start allocates
		/// these arrays, so the size methods can only run after Start.
		/// </summary>
		private float[] weapons_button_size, skins_button_size;
		public int coins;
		public Text coins_text;
		public GameObject dialog;
		/// <summary>
		/// Cost of the item last requested through PurchaseWithID. SetSkin and SetWeapon compare
		/// coins against it when the requested item is unowned.
		/// </summary>
		private int prize;
		public static ShopControll instance;
		
		public Text full_version_text;
		public Image damage_image, precision_image, clip_size_image, reload_time_image;
		public Text damage_text, precision_text, clip_size_text, reload_time_text;
		public Image damage_character_image, speed_character_image, health_character_image;
		
		/// <summary>
		/// Price of the next level of each stat for the current weapon, filled by UpdatePrizes. A
		/// value above 100 means the stat is maxed out.
		/// </summary>
		private int damage_prize, precision_prize, clip_size_prize, reload_time_prize;
		private int weapon_current, skin_current;
		
		public static bool was_showed = false;
		
		private int earned_coins = 5;
		
		void Start()
		{
			instance = this;
			
			// Skin 0 and weapon 0 are always marked owned, which gives SetSkin and SetWeapon an
			// owned fallback.
			MyPlayerPrefs.SetInt("Skin0", 1);
			MyPlayerPrefs.SetInt("Weapon0", 1);
			
			SetSkin(MyPlayerPrefs.GetInt("Skin"));
			SetWeapon(MyPlayerPrefs.GetInt("Weapon"));
			coins = MyPlayerPrefs.GetInt("Coins");
			coins_text.text = "Coins: " + coins;
			
			if (MyPlayerPrefs.GetInt("full_version") == 1)
			{
				full_version_text.text = "Full version!";
			}
			
			// A stored 0 is raised to 1, so each weapon stat starts at level 1, priced 20 coins
			// and drawn as a 10% bar.
			for (int i = 0; i < weapons.Length; i++)
			{
				if (MyPlayerPrefs.GetInt("DamageWeapon"+i) == 0) 
				{
					MyPlayerPrefs.SetInt("DamageWeapon"+i, 1);
				}
				if (MyPlayerPrefs.GetInt("PrecisionWeapon"+i) == 0) 
				{
					MyPlayerPrefs.SetInt("PrecisionWeapon"+i, 1);
				}
				if (MyPlayerPrefs.GetInt("ClipSizeWeapon"+i) == 0) 
				{
					MyPlayerPrefs.SetInt("ClipSizeWeapon"+i, 1);
				}
				if (MyPlayerPrefs.GetInt("ReloadTimeWeapon"+i) == 0) 
				{
					MyPlayerPrefs.SetInt("ReloadTimeWeapon"+i, 1);
				}
			}
			
			weapons_button_size = new float[weapons.Length];
			SetWeaponsButtonSize(false);
			skins_button_size = new float[skins.Length];
			SetSkinsButtonSize(false);
			
			UpdatePrizes();
			UpdateImages();
		}
		
		/// <summary>
		/// Sets each weapon button's target from weapon_current, then either snaps to it or, when
		/// smooth_ is true, moves the x scale toward it by 3 per second of unscaled time, clamped
		/// so it never overshoots. At 60 fps a button grows 0.05 per frame, taking six frames from
		/// 1.0 to 1.3. Unscaled time keeps it moving even when Time.timeScale is 0.
		/// </summary>
		public void SetWeaponsButtonSize(bool smooth_)
		{
			for (int i = 0; i < weapons_button_size.Length; i++) 
			{
				if (weapon_current == i) 
				{
					weapons_button_size[i] = 1.3f;
				}
				else 
				{
					weapons_button_size[i] = 1.0f;
				}
			}
			
			for (int i = 0; i < weapons.Length; i++) 
			{
				if (smooth_) 
				{
					float scale = weapons[i].GetComponent<RectTransform>().localScale.x;
					if (scale < weapons_button_size[i]) 
					{
						scale += Time.unscaledDeltaTime * 3;
						if (scale > weapons_button_size[i]) 
						{
							scale = weapons_button_size[i];
						}
					}
					else if (scale > weapons_button_size[i]) 
					{
						scale -= Time.unscaledDeltaTime * 3;
						if (scale < weapons_button_size[i]) 
						{
							scale = weapons_button_size[i];
						}
					}
					weapons[i].GetComponent<RectTransform>().localScale = Vector3.one * scale;
				}
				else 
				{
					weapons[i].GetComponent<RectTransform>().localScale = Vector3.one * weapons_button_size[i];
				}
				
				// The ImageCurrent marker follows the target rather than the animated scale, so it
				// switches at once. The exact 1.3f comparison holds because the same literal is
				// stored.
				weapons[i].transform.Find("ImageCurrent").gameObject.SetActive(weapons_button_size[i] == 1.3f);
			}
		}
		
		/// <summary>
		/// Same scheme as SetWeaponsButtonSize, driven by skin_current.
		/// </summary>
		public void SetSkinsButtonSize(bool smooth_)
		{
			for (int i = 0; i < skins_button_size.Length; i++) 
			{
				if (skin_current == i) 
				{
					skins_button_size[i] = 1.3f;
				}
				else 
				{
					skins_button_size[i] = 1.0f;
				}
			}
			
			for (int i = 0; i < skins.Length; i++) 
			{
				if (smooth_) 
				{
					float scale = skins[i].GetComponent<RectTransform>().localScale.x;
					if (scale < skins_button_size[i]) 
					{
						scale += Time.unscaledDeltaTime * 3;
						if (scale > skins_button_size[i]) 
						{
							scale = skins_button_size[i];
						}
					}
					else if (scale > skins_button_size[i]) 
					{
						scale -= Time.unscaledDeltaTime * 3;
						if (scale < skins_button_size[i]) 
						{
							scale = skins_button_size[i];
						}
					}
					skins[i].GetComponent<RectTransform>().localScale = Vector3.one * scale;
				}
				else 
				{
					skins[i].GetComponent<RectTransform>().localScale = Vector3.one * skins_button_size[i];
				}
				skins[i].transform.Find("ImageCurrent").gameObject.SetActive(skins_button_size[i] == 1.3f);
			}
		}
		
		//Show Ad
		public void ShowAdvertisment()
		{
			Ads.will_show = true;
		}
		
		//Get Coins
		public void GetFreeCoins(int coins_)
		{
			// The new total is stored at once; the label catches up in the next LateUpdate.
			coins += coins_;
			DebugChat.addLine("You earned: " + coins_ + " Coins!");
			MyPlayerPrefs.SetInt("Coins", coins);
		}
		
		//Buy Coins
		public void GetCoins(int coins_)
		{
			PlayStore.BuyCoins(coins_);
		}
		
		//Buy Full Version
		public void GetFullVersion()
		{
			// A purchase starts only while the flag is 0; SetFullVersion is what stores 1 and
			// updates the label.
			if (MyPlayerPrefs.GetInt("full_version") == 0) 
			{
				PlayStore.BuyFullVersion();
			}
		}
		
		//Set Full Version
		public void SetFullVersion()
		{
			MyPlayerPrefs.SetInt("full_version", 1);
			full_version_text.text = "Full version!";
		}
		
		/// <summary>
		/// Buys one damage level for the weapon stored under Weapon. The 100 gate allows purchases
		/// up to level 9: that level costs 100 and yields level 10, whose price of 110 marks it
		/// maxed and fills the bar. An exact balance is enough to pay.
		/// </summary>
		public void UpgradeDamage()
		{
			if (damage_prize <= 100) 
			{
				if ((coins-damage_prize) >= 0) 
				{
					weapon_current = MyPlayerPrefs.GetInt("Weapon");
					int current = MyPlayerPrefs.GetInt("DamageWeapon"+weapon_current);
					MyPlayerPrefs.SetInt("DamageWeapon"+weapon_current, current+1);
					coins -= damage_prize;
					MyPlayerPrefs.SetInt("Coins", coins);
					UpdatePrizes();
					UpdateImages();
				}
				else 
				{
					DebugChat.addLine("Not enough money!");
				}
			}
		}
		
		/// <summary>
		/// Same flow as UpgradeDamage, for precision.
		/// </summary>
		public void UpgradePrecision()
		{
			if (precision_prize <= 100) 
			{
				if ((coins-precision_prize) >= 0) 
				{
					weapon_current = MyPlayerPrefs.GetInt("Weapon");
					int current = MyPlayerPrefs.GetInt("PrecisionWeapon"+weapon_current);
					MyPlayerPrefs.SetInt("PrecisionWeapon"+weapon_current, current+1);
					coins -= precision_prize;
					MyPlayerPrefs.SetInt("Coins", coins);
					UpdatePrizes();
					UpdateImages();
				}
				else 
				{
					DebugChat.addLine("Not enough money!");
				}
			}
		}
		
		/// <summary>
		/// Same flow as UpgradeDamage, for clip size.
		/// </summary>
		public void UpgradeClipSize()
		{
			if (clip_size_prize <= 100) 
			{
				if ((coins-clip_size_prize) >= 0) 
				{
					weapon_current = MyPlayerPrefs.GetInt("Weapon");
					int current = MyPlayerPrefs.GetInt("ClipSizeWeapon"+weapon_current);
					MyPlayerPrefs.SetInt("ClipSizeWeapon"+weapon_current, current+1);
					coins -= clip_size_prize;
					MyPlayerPrefs.SetInt("Coins", coins);
					UpdatePrizes();
					UpdateImages();
				}
				else 
				{
					DebugChat.addLine("Not enough money!");
				}
			}
		}
		
		/// <summary>
		/// Same flow as UpgradeDamage, for reload time.
		/// </summary>
		public void UpgradeReloadTime()
		{
			if (reload_time_prize <= 100) 
			{
				if ((coins-reload_time_prize) >= 0) 
				{
					weapon_current = MyPlayerPrefs.GetInt("Weapon");
					int current = MyPlayerPrefs.GetInt("ReloadTimeWeapon"+weapon_current);
					MyPlayerPrefs.SetInt("ReloadTimeWeapon"+weapon_current, current+1);
					coins -= reload_time_prize;
					MyPlayerPrefs.SetInt("Coins", coins);
					UpdatePrizes();
					UpdateImages();
				}
				else 
				{
					DebugChat.addLine("Not enough money!");
				}
			}
		}
		
		void UpdatePrizes()
		{
			weapon_current = MyPlayerPrefs.GetInt("Weapon");
			
			// Price is level*10+10, so level 1 costs 20, level 9 costs 100, and level 10 gives
			// 110, which passes the limit and shows Maxed out.
			damage_prize = MyPlayerPrefs.GetInt("DamageWeapon"+weapon_current)*10+10;
			precision_prize = MyPlayerPrefs.GetInt("PrecisionWeapon"+weapon_current)*10+10;
			clip_size_prize = MyPlayerPrefs.GetInt("ClipSizeWeapon"+weapon_current)*10+10;
			reload_time_prize = MyPlayerPrefs.GetInt("ReloadTimeWeapon"+weapon_current)*10+10;
			
			if (damage_prize > 100) 
			{
				damage_text.text = "Maxed out"; 
			}
			else 
			{
				damage_text.text = "Upgrade for " + damage_prize + " Coins"; 
			}
			
			if (precision_prize > 100) 
			{
				precision_text.text = "Maxed out"; 
			}
			else 
			{
				precision_text.text = "Upgrade for " + precision_prize + " Coins"; 
			}
			
			if (clip_size_prize > 100) 
			{
				clip_size_text.text = "Maxed out"; 
			}
			else 
			{
				clip_size_text.text = "Upgrade for " + clip_size_prize + " Coins"; 
			}
			
			if (reload_time_prize > 100) 
			{
				reload_time_text.text = "Maxed out"; 
			}
			else 
			{
				reload_time_text.text = "Upgrade for " + reload_time_prize + " Coins"; 
			}
		}
		
		void UpdateImages()
		{
			weapon_current = MyPlayerPrefs.GetInt("Weapon");
			
			// Bars show level/10, so level 1 fills 10% and level 10 fills the whole bar.
			damage_image.fillAmount = MyPlayerPrefs.GetInt("DamageWeapon"+weapon_current)/10.0f;
			precision_image.fillAmount = MyPlayerPrefs.GetInt("PrecisionWeapon"+weapon_current)/10.0f;
			clip_size_image.fillAmount = MyPlayerPrefs.GetInt("ClipSizeWeapon"+weapon_current)/10.0f;
			reload_time_image.fillAmount = MyPlayerPrefs.GetInt("ReloadTimeWeapon"+weapon_current)/10.0f;
		}
		
		/// <summary>
		/// Indexes GameControll's three stat tables with skin_, so skin_ must be within their
		/// length; a value of 10 fills a bar.
		/// </summary>
		public void UpdateCharackterImages(int skin_)
		{
			damage_character_image.fillAmount = GameControll.character_damage[skin_]/10.0f;
			speed_character_image.fillAmount = GameControll.character_speed[skin_]/10.0f;
			health_character_image.fillAmount = GameControll.character_health[skin_]/10.0f;
		}
		
		public void LateUpdate()
		{
			// In the editor only, InputControll.getMouseDown(1) grants 1000 coins and stores them.
			if (InputControll.getMouseDown(1) && Application.isEditor)
			{
				coins += 1000;
				MyPlayerPrefs.SetInt("Coins", coins);
			}
			
			// Rewriting the label every frame keeps it in step with every coin change made in this
			// class.
			coins_text.text = "Coins: " + coins;
			
			SetWeaponsButtonSize(true);
			SetSkinsButtonSize(true);
		}
		
		/// <summary>
		/// Back navigation. It does nothing while an ad is showing. From state 2 it resets the
		/// vertical offset and moves to 1, and from 1 it resets both offsets and moves to 0. From 0
		/// or any other value it saves prefs and loads LevelManager through a LevelLoader prefab
		/// from Resources.
		/// </summary>
		public void LoadLevelManager()
		{
			if (Ads.is_showing) return;
			
			if (state == 2)
			{
				state = 1;
				UIOffset.SetTargetStaticY(0.0f);
			}
			else if (state == 1)
			{
				state = 0;
				UIOffset.SetTargetStatic(0.0f);
				UIOffset.SetTargetStaticY(0.0f);
			}
			else
			{
				GameControll.loading_server_client = true;
				// Unity's PlayerPrefs are written to disk before the scene changes.
				PlayerPrefs.Save();
				var loader = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
				loader.GetComponent<LevelLoader>().LoadLevel("LevelManager");
			}
		}
		
		/// <summary>
		/// Shared by both buy dialogs: Yes and No set these, and the dialog coroutines poll
		/// answered once per frame.
		/// </summary>
		private bool answered;
		private bool isYes;
		
		public void Yes()
		{
			answered = true;
			isYes = true;
		}
		
		public void No()
		{
			answered = true;
			isYes = false;
		}
		
		/// <summary>
		/// Opens the panel, waits frame by frame for Yes or No, then closes the panel. Only after a
		/// Yes does it call SetSkin with buy=true, which charges prize if coins still cover it.
		/// </summary>
		IEnumerator ShowDialogSkinBuy(int skin_)
		{
			answered = false;
			yield return StartCoroutine(OpenPanel(dialog));
			while (!answered)
			{
				yield return null;
			}
			yield return StartCoroutine(ClosePanel(dialog));
			if (isYes)
			{
				SetSkin(skin_, true);
			}
		}
		
		/// <summary>
		/// Gets the index by deleting the word skin or weapon from the ID, so weapon2 gives index 2
		/// at 300 coins and skin3 gives index 3 at 100. What remains must be an integer, or
		/// int.Parse throws. Skin is tested first, so an ID holding both words goes to the skin
		/// branch.
		/// </summary>
		public void PurchaseWithID(string itemID)
		{	
			//SKINS
			if (itemID.Contains("skin"))
			{
				itemID = itemID.Replace("skin", string.Empty);
				prize = 100;
				
				SetSkin(int.Parse(itemID));
			}
			// WEAPONS
			else if (itemID.Contains("weapon"))
			{
				itemID = itemID.Replace("weapon", string.Empty);
				prize = 100;
				
				if (int.Parse(itemID) == 2) prize = 300;
				
				SetWeapon(int.Parse(itemID));
			}	
		}
		
		private void SetSkin(int skin_)
		{
			SetSkin(skin_, false);
		}
		
		/// <summary>
		/// Selects skin_ if it is owned. If it is unowned and coins cover prize, buy=false opens
		/// the confirmation dialog and leaves the selection unchanged, while buy=true charges,
		/// unlocks and selects it. If coins fall short, the fallback is selected instead. Owned
		/// entries get their label set on every pass.
		/// </summary>
		private void SetSkin(int skin_, bool buy)
		{
			bool dialog_show = false;
			// The fallback is the stored selection when it is in range and owned, otherwise skin
			// 0.
			int current_skin_zero = MyPlayerPrefs.GetInt("Skin");
			if (current_skin_zero >= skins.Length) 
			{
				current_skin_zero = 0;
			}
			else 
			{
				if (MyPlayerPrefs.GetInt("Skin"+current_skin_zero) == 0) 
				{
					current_skin_zero = 0;
				}
			}
			
			for (int i = 0; i < skins.Length; i++) 
			{
				//Skin current
				if (MyPlayerPrefs.GetInt("Skin"+i) == 1) 
				{
					skins[i].GetComponentInChildren<Text>().text = "Purchased";
					
					if (skin_ == i)
					{
						MyPlayerPrefs.SetInt("Skin", skin_);
					}
				}
				//Not bought
				else 
				{
					//Buy
					if ( coins >= prize && skin_ == i )
					{
						if (buy) 
						{
							coins -= prize;
							MyPlayerPrefs.SetInt("Coins", coins);
							MyPlayerPrefs.SetInt("Skin"+i, 1);
							skins[i].GetComponentInChildren<Text>().text = "Purchased";
							MyPlayerPrefs.SetInt("Skin", skin_);
						}
						else 
						{
							dialog_show = true;
						}
					}
					// Not enough money
					else if (skin_ == i )
					{
						DebugChat.addLine("Not enough money!");
						skin_ = current_skin_zero;
						MyPlayerPrefs.SetInt("Skin", skin_);
					}
				}
			}
			
			// Read back from storage because the loop may have stored skin_, the fallback, or
			// nothing.
			skin_current = MyPlayerPrefs.GetInt("Skin");
			UpdateCharackterImages(skin_current);
			
			if (dialog_show)
			{
				StartCoroutine(ShowDialogSkinBuy(skin_));
			}
		}
		
		/// <summary>
		/// Weapon counterpart of ShowDialogSkinBuy.
		/// </summary>
		IEnumerator ShowDialogWeaponBuy(int weapon_)
		{
			answered = false;
			yield return StartCoroutine(OpenPanel(dialog));
			while (!answered)
			{
				yield return null;
			}
			yield return StartCoroutine(ClosePanel(dialog));
			if (isYes)
			{
				SetWeapon(weapon_, true);
			}
		}
		
		private void SetWeapon(int weapon_)
		{
			SetWeapon(weapon_, false);
		}
		
		/// <summary>
		/// Follows the same rules as SetSkin, for weapons. Afterwards prices and bars are
		/// recomputed from the stored Weapon, so they match the weapon actually selected.
		/// </summary>
		private void SetWeapon(int weapon_, bool buy)
		{
			bool dialog_show = false;
			int current_weapon_zero = MyPlayerPrefs.GetInt("Weapon");
			if (current_weapon_zero >= weapons.Length) 
			{
				current_weapon_zero = 0;
			}
			else 
			{
				if (MyPlayerPrefs.GetInt("Weapon"+current_weapon_zero) == 0) 
				{
					current_weapon_zero = 0;
				}
			}
			
			for (int i = 0; i < weapons.Length; i++) 
			{
				//Weapon current
				if (MyPlayerPrefs.GetInt("Weapon"+i) == 1) 
				{
					weapons[i].GetComponentInChildren<Text>().text = "Purchased";
					
					if (weapon_ == i)
					{
						MyPlayerPrefs.SetInt("Weapon", weapon_);
					}
				}
				//Not bought
				else 
				{
					//Buy
					if ( coins >= prize && weapon_ == i )
					{
						if (buy) 
						{
							coins -= prize;
							MyPlayerPrefs.SetInt("Coins", coins);
							MyPlayerPrefs.SetInt("Weapon"+i, 1);
							weapons[i].GetComponentInChildren<Text>().text = "Purchased";
							MyPlayerPrefs.SetInt("Weapon", weapon_);
						}
						else 
						{
							dialog_show = true;
						}
					}
					else if (weapon_ == i )
					{
						DebugChat.addLine("Not enough money!");
						weapon_ = current_weapon_zero;
						MyPlayerPrefs.SetInt("Weapon", weapon_);
						
					}
				}
			}
			
			UpdatePrizes();
			UpdateImages();
			// weapon_current decides which weapon button SetWeaponsButtonSize enlarges.
			weapon_current = MyPlayerPrefs.GetInt("Weapon");
			
			
			//Dialog to buy first
			if (dialog_show)
			{
				StartCoroutine(ShowDialogWeaponBuy(weapon_));
			}
		}
		
		public void SetState(int state_)
		{
			state = state_;
		}

		/// <summary>
		/// Animates in two phases, with sca advancing 6 per second of unscaled time. While sca goes
		/// from 0 to 1, the panel scales up. Past 1 the scale holds at 1, sca advances twice per
		/// frame, and the backdrop alpha climbs toward 150/255 until sca reaches 2. At 60 fps that
		/// is about 10 frames, then 5. If the panel is deactivated meanwhile, it is reset to hidden
		/// and the loop ends.
		/// </summary>
		IEnumerator OpenPanel (GameObject panel)
		{
			panel.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
			panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
			panel.SetActive(true);
			float sca = 0;
			bool go = true;
			while (go)
			{
				if (panel.activeSelf) 
				{
					sca += Time.unscaledDeltaTime * 6.0f;
					float sca_ = sca;
					if (sca_ > 1)
					{
						sca += Time.unscaledDeltaTime * 6.0f;
						sca_ = 1;
						if (sca > 2.0f) 
						{
							sca = 2.0f;
							go = false;
						}
						panel.GetComponent<Image>().color = new Color(0, 0, 0, (sca-1) * 150.0f/255.0f);
					}
					panel.transform.localScale = new Vector3(sca_, sca_, sca_);
				}
				else 
				{
					panel.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
					panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
					go = false;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Reverse of OpenPanel. From 2 down to 1, the backdrop fades at double speed while the
		/// scale stays 1; below 1 the backdrop is cleared and the panel shrinks until sca drops
		/// below 0. The panel is deactivated at the end even when deactivation cut the loop short.
		/// </summary>
		IEnumerator ClosePanel (GameObject panel)
		{
			panel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			panel.GetComponent<Image>().color = new Color(0, 0, 0, 150.0f/255.0f);
			panel.SetActive(true);
			float sca = 2;
			bool go = true;
			while (go)
			{
				if (panel.activeSelf) 
				{
					sca -= Time.unscaledDeltaTime * 6.0f;
					float sca_ = sca;
					if (sca_ <= 1)
					{
						panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
						if (sca_ < 0) 
						{
							sca_ = 0;
							go = false;
						}
					}
					else
					{
						sca_ = 1;	
						sca -= Time.unscaledDeltaTime * 6.0f;
						panel.GetComponent<Image>().color = new Color(0, 0, 0, (sca-1) * 150.0f/255.0f);
					}
					panel.transform.localScale = new Vector3(sca_, sca_, sca_);
				}
				else 
				{
					panel.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
					panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
					go = false;
				}
				yield return null;
			}
			panel.SetActive(false);
		}
	}
}
