/*
 * Builds and refreshes one player's HUD: the trooper weapon icons, a blue block or fuel bar, a
 * green combo bar, the lives icon and count, the charge-level text and the respawn counter.
 * InitBars places each element from a base screen position; Player1's elements start lower on
 * screen and are raised by the safe-region offset. UpdateBars feeds the elements each frame from
 * the owning hero. For troopers the blue bar shows fuel instead of blocking, and the combo bar and
 * charge text stay hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;

namespace Invasion
{
	public class HeroHud : CharacterHud, IHud
	{
		protected BasicHero ownerHero
		{
			get
			{
				return (BasicHero)owner;
			}
		}

		protected HudBar blockBar;
		protected HudBar comboBar;
		protected ComboMultiplierText txtCombo;
		protected ComboMessageText txtComboMsg;
		protected ComboValueText txtComboValue;
		protected Wimbledon.Tile livesIcon;
		protected Wimbledon.AnimatedText livesText;
		protected Wimbledon.AnimatedText chargeText;
		protected RespawnCounter2P respawnText;

		protected Wimbledon.Tile weaponIcon;
		protected Wimbledon.Tile secondaryWeaponIcon;

		public HeroHud(BipedalCharacter ownerHero) : base(ownerHero)
		{
			// Troopers never see the combo bar; SetVisible also keeps it hidden for them.
			if(IsTropper)
			{
				comboBar.SetVisible(false);
			}
		}

		protected override void InitBars()
		{
			Wimbledon.Hero heroOwner = (Wimbledon.Hero)owner;
			ObjectLayer oLayer = owner.ObjectLayer;

			Microsoft.Xna.Framework.Graphics.Texture2D hudTex = owner.ObjectLayer.SceneManager.Media.CreateTexture2DFromFile("hud.png");

			float livesScale = WimbledonSettings.Display.WideScreen ? 0.7f : 0.9f;

			float widthDelta = WimbledonSettings.Display.BackBufferDimensions.X / ownerHero.SceneManager.Graphics.DisplayMode.Width;

			Vector2 screenPos = Vector2.Zero;

			screenPos.Y = 8;

			// Player1's HUD row starts at Y 120 instead of 8, which places it lower on screen than
			// the other player's.
			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				screenPos.Y = 120;
			}

			Vector2 pos = Vector2.Zero;

			Rectangle rc = new Rectangle(16, 16, 48, 16);
			HudScale.ConvertCameraPosition(screenPos + new Vector2(6, 0), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				// Every Player1 camera position below gets this same adjustment: it is raised by
				// the top-left safe-region Y minus 8.
				pos.Y -= (HudScale.CameraScaleSafeRegionTL.Y - 8);
			}

			// Animation 0 uses texture rect (16,16, 48x16).
			weaponIcon = new Tile(tLayer, hudTex, rc, pos);
			weaponIcon.AddAnimation(new FrameAnimation(0, false));
			// Animations 1 to 3 each copy frame 0 of animation 0 and change only its texture
			// coordinate and offset. Their indices match CheckWeaponIcon: 0 plasma, 1 rocket, 2
			// grenade, 3 flak.
			weaponIcon.Animations[1].AddFrame(new Frame(weaponIcon.Animations[0].Frames[0]));

			weaponIcon.Animations[1].Frames[0].TextureCoordinate = new Vector2(16, 32);
			weaponIcon.Animations[1].Frames[0].Deviation = new Vector2(0, -2);

			weaponIcon.AddAnimation(new FrameAnimation(0, false));
			weaponIcon.Animations[2].AddFrame(new Frame(weaponIcon.Animations[0].Frames[0]));

			weaponIcon.Animations[2].Frames[0].TextureCoordinate = new Vector2(0, 48);
			weaponIcon.Animations[2].Frames[0].Deviation = new Vector2(0, 1);

			weaponIcon.AddAnimation(new FrameAnimation(0, false));
			weaponIcon.Animations[3].AddFrame(new Frame(weaponIcon.Animations[0].Frames[0]));

			weaponIcon.Animations[3].Frames[0].TextureCoordinate = new Vector2(47, 47);
			weaponIcon.Animations[3].Frames[0].Deviation = new Vector2(0, -4);

			// The secondary icon copies the main icon's animations, starts on the flak frame and
			// is drawn at alpha 100. It sits at offset (16,2) instead of (6,0).
			secondaryWeaponIcon = new Tile(tLayer);
			secondaryWeaponIcon.CloneInfo(weaponIcon);
			secondaryWeaponIcon.CurAnim = 3;
			secondaryWeaponIcon.SetAlpha(100);

			HudScale.ConvertCameraPosition(screenPos + new Vector2(16, 2), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= (HudScale.CameraScaleSafeRegionTL.Y - 8);
			}

			secondaryWeaponIcon.Pos = pos;

			// Both icons are always created, so SetVisible can touch them for any hero, but they
			// are added to the layer only for troopers.
			if(IsTropper)
			{
				tLayer.AddTile(secondaryWeaponIcon);
				tLayer.AddTile(weaponIcon);
			}

			base.InitBars();

			// For troopers the block bar moves 13 units down so that it clears the weapon icons.
			HudScale.ConvertCameraPosition(screenPos + (IsTropper ? new Vector2(0, 13) : Vector2.Zero), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= (HudScale.CameraScaleSafeRegionTL.Y - 8);
			}

			// The blue bar is 10 units long at scale 1, while the green combo bar below uses scale
			// 0.85.
			blockBar = new HudBar(oLayer, tLayer, new Color(0, 0, 255), pos, 1, 10, true);
			
			HudScale.ConvertCameraPosition(screenPos + new Vector2(45, 0), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= (HudScale.CameraScaleSafeRegionTL.Y - 8);
			}

			comboBar = new HudBar(oLayer, tLayer, new Color(0, 255, 0), pos, 0.85f, 10, true);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				screenPos.Y = 250;
			}

			Vector2 screenDims = new Vector2(37, 10);

			HudScale.ConvertScreenPosition(screenPos + new Vector2(37, 10), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= HudScale.UISafeRegion.Y;
			}

			screenPos = Vector2.Zero;

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				// Player1's lives icon row is at 112 (122 - 10), and its text row below is at 242.
				screenPos.Y = 122-10;
			}

			Vector2 sizedPos = Vector2.One;

			HudScale.ConvertCameraPosition(screenPos + new Vector2(9, -2), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= (HudScale.CameraScaleSafeRegionTL.Y - 8);
			}

			HudScale.ConvertCameraDimensions(Vector2.One, ref sizedPos);

			// The lives icon is the 10x8 region of hud.png starting at (64,0).
			livesIcon = new Tile(tLayer, hudTex, new Rectangle(64, 0, 10, 8), pos);
			tLayer.AddTile(livesIcon);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				screenPos.Y = 252-10;
			}

			screenDims = Vector2.Zero;

			// The text elements use screen coordinates and the UI safe region, not the camera
			// conversion used for the tiles.
			HudScale.ConvertScreenPosition(screenPos + new Vector2(60, 18), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= HudScale.UISafeRegion.Y;
			}

			livesText = new AnimatedText(GameFonts.MenuSpriteFont, "", pos);

			livesText.Scale = livesScale;
			livesText.BaseScale = GameFonts.MenuFontScale;
			livesText.BorderColour = Color.Black;
			livesText.BorderThickness = 2;

			fLayer.AddText(livesText);

			HudScale.ConvertScreenPosition(screenPos + new Vector2(44, 60), ref pos);

			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				pos.Y -= HudScale.UISafeRegion.Y;
			}

			chargeText = new AnimatedText(GameFonts.MenuSpriteFont, "", pos);

			chargeText.Scale = 0.7f;
			chargeText.BaseScale = GameFonts.MenuFontScale;
			chargeText.BorderColour = Color.Black;
			chargeText.BorderThickness = 2;

			fLayer.AddText(chargeText);

			screenDims = new Vector2(180, 10);

			Vector2 textPos = Vector2.Zero;

			textPos.X = HudScale.ViewportWidth * 0.5f;

			// The respawn counter is centred horizontally. For Player1 it sits a quarter of the
			// safe-region height above its bottom; for the other player, a quarter below its top.
			if(heroOwner.PlayerDevice == PlayerDevice.Player1)
			{
				textPos.Y = HudScale.UISafeRegion.Bottom - HudScale.UISafeRegion.Height * 0.25f;
			}
			else
			{
				textPos.Y = HudScale.UISafeRegion.Top + HudScale.UISafeRegion.Height * 0.25f;
			}

			respawnText = new RespawnCounter2P(GameFonts.MenuSpriteFont, "", textPos, ownerHero);

			respawnText.Alignment = Alignment.Centre;

			respawnText.BaseScale = GameFonts.MenuFontScale;
			respawnText.BorderColour = Color.Black;
			respawnText.BorderThickness = 2;

			fLayer.AddText(respawnText);
		}

		/// <summary>
		/// Casts owner to InvasionTrooper, so it may be called only for troopers. If a weapon
		/// matches none of the four types, the icon keeps its previous frame.
		/// </summary>
		protected void CheckWeaponIcon()
		{
			if(((InvasionTrooper)owner).MainWeapon is PlasmaRifle)
			{
				weaponIcon.CurAnim = 0;
			}

			if(((InvasionTrooper)owner).MainWeapon is RocketRifle)
			{
				weaponIcon.CurAnim = 1;
			}

			if(((InvasionTrooper)owner).MainWeapon is GrenadeRifle)
			{
				weaponIcon.CurAnim = 2;
			}

			if(((InvasionTrooper)owner).MainWeapon is FlakRifle)
			{
				weaponIcon.CurAnim = 3;
			}

			if(((InvasionTrooper)owner).SecondaryWeapon is PlasmaRifle)
			{
				secondaryWeaponIcon.CurAnim = 0;
			}

			if(((InvasionTrooper)owner).SecondaryWeapon is RocketRifle)
			{
				secondaryWeaponIcon.CurAnim = 1;
			}

			if(((InvasionTrooper)owner).SecondaryWeapon is GrenadeRifle)
			{
				secondaryWeaponIcon.CurAnim = 2;
			}

			if(((InvasionTrooper)owner).SecondaryWeapon is FlakRifle)
			{
				secondaryWeaponIcon.CurAnim = 3;
			}
		}

		protected override void UpdateBars()
		{
			if(IsTropper)
			{
				CheckWeaponIcon();
			}

			base.UpdateBars();

			// Bars are 10 units long at full value; for example, a BlockCounter of 5 against a
			// BlockLimit of 10 gives width 5.
			float width = 10 * (ownerHero.Blocking.BlockCounter / ownerHero.Blocking.BlockLimit);

			float comboWidth = 10 * (ownerHero.ComboCharge / BasicHero.ComboChargeLimit);

			if(IsTropper)
			{
				// For troopers the blue bar shows fuel out of 100, so Fuel 50 gives width 5. The
				// bar's blue channel drops from 224 to 64 while the trooper is burned out.
				width = 10 * (((InvasionTrooper)ownerHero).Fuel / 100f);

				Color fuelCol = new Color(40, 40, ((InvasionTrooper)ownerHero).IsBurnedOut ? 64 : 224);
				blockBar.Bar.SetVertColour(-1, fuelCol);
			}

			blockBar.UpdateBar(width);
			comboBar.UpdateBar(comboWidth);

			// Shows, for example, "x 3" for three lives.
			livesText.Text = "x " + ownerHero.Lives;
			chargeText.Text = "LV. " + ownerHero.ChargeLevel;

			if(IsTropper)
			{
				chargeText.Text = "";
			}
		}

		public override void SetVisible(bool isVisible)
		{
			blockBar.SetVisible(isVisible);
			comboBar.SetVisible(isVisible && !IsTropper);

			livesText.Visible = isVisible;
			chargeText.Visible = isVisible;

			livesIcon.Visible = isVisible;

			weaponIcon.Visible = isVisible;
			secondaryWeaponIcon.Visible = isVisible;

			base.SetVisible(isVisible);
		}
	}
}
