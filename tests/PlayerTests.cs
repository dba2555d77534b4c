/*
 * Play-mode tests of the shooting scene's crosshair, gun sprite, boundary rectangle and 16:9
 * camera. Most tests start a shooting level, move or click the pointer in screen pixels, then
 * compare screen rectangles, CanvasGroup alphas and logs; two tests also halve the resolution or
 * switch the canvas to ScreenSpaceCamera and check that positions and sizes follow. Clicking a
 * target zone at (360, 540) opens the answer feedback, and clicking (960, 100), outside every
 * zone, dismisses it; the feedback tests rely on that pair.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Viseur, pistolet et caméra de la scène Player
/// </summary>
public class PlayerTests : GameTest
{
    /// <summary>
    /// Builds a rectangle from its centre, because the crosshair and gun are positioned by their
    /// centre point: Centered(1000, 200, 36, 36) is Rect(982, 182, 36, 36).
    /// </summary>
    private static Rect Centered(float x, float y, float width, float height) => new Rect(x - width / 2, y - height / 2, width, height);

    [Fact]
    public void Crosshair_FollowsThePointer_GrowsOverZones_AndHidesDuringFeedback()
    {
        StartShootingLevel();
        Assert.Equal(64, Get<Image>("Crosshair").sprite.texture.width);
        Assert.False(Cursor.visible);

        Host.Move(1000, 200);
        Host.Wait(0.5f);
        // Away from any zone the crosshair is 36 pixels wide and half transparent; over the zone
        // at (360, 540) it doubles to 72 and becomes opaque.
        Assert.Equal(Centered(1000, 200, 36, 36), ScreenRect("Crosshair"));
        Assert.Equal(0.5f, Get<CanvasGroup>("Crosshair").alpha);

        Host.Move(360, 540);
        Host.Wait(0.5f);
        Assert.Equal(Centered(360, 540, 72, 72), ScreenRect("Crosshair"));
        Assert.Equal(1f, Get<CanvasGroup>("Crosshair").alpha);

        // While feedback is shown the crosshair object is inactive and the system cursor comes
        // back; dismissing the feedback reverses both.
        Host.Click(360, 540);
        Assert.Null(GameObject.Find("Crosshair"));
        Assert.True(Cursor.visible);
        Host.Click(960, 100);
        Assert.NotNull(GameObject.Find("Crosshair"));
        Assert.False(Cursor.visible);

        Screen.SetResolution(960, 540, false);
        Host.Move(500, 100);
        Host.Wait(0.5f);
        // At half the resolution the crosshair shrinks to 18, half of 36, and switching the canvas
        // render mode keeps it centred on the pointer.
        Assert.Equal(Centered(500, 100, 18, 18), ScreenRect("Crosshair"));
        Get<Canvas>("Canvas").renderMode = RenderMode.ScreenSpaceCamera;
        Host.Move(300, 400);
        Host.Wait(0.1f);
        Assert.Equal(Centered(300, 400, 18, 18), ScreenRect("Crosshair"));
    }

    [Fact]
    public void Crosshair_ConfigApplied_ClampsSize_AndConditionalModeHidesItOffZones()
    {
        Load("Player", 0.1f);
        // Before any level config is applied, the requested size 80 is stored as given.
        Object.FindFirstObjectByType<CrosshairManager>().SetCrosshairSize(80);
        Assert.Equal(80f, Object.FindFirstObjectByType<CrosshairManager>().crosshairSize);

        StartShootingLevel();
        CrosshairManager crosshair = Object.FindFirstObjectByType<CrosshairManager>();
        // Starting the level applies that level's crosshair configuration, replacing the 80 set
        // above with 60.
        Assert.Equal(60f, crosshair.crosshairSize);
        Assert.Equal(1.2f, crosshair.onTargetSizeMultiplier);

        crosshair.ApplyCrosshairConfig(null);
        Assert.True(Logged("Configuration crosshair nulle"));

        // A defaultSize of 500 is clamped to 100; with alwaysShowCrosshair off, the crosshair is
        // hidden away from zones and shown over the zone at (1560, 540).
        crosshair.ApplyCrosshairConfig(new CrosshairConfig { defaultSize = 500, alwaysShowCrosshair = false });
        Assert.Equal(100f, crosshair.crosshairSize);
        Host.Move(960, 100);
        Host.Wait(0.5f);
        Assert.Equal(0f, Get<CanvasGroup>("Crosshair").alpha);
        Host.Move(1560, 540);
        Host.Wait(0.5f);
        Assert.Equal(1f, Get<CanvasGroup>("Crosshair").alpha);

        crosshair.SetCrosshairSize(80);
        Host.Wait(0.1f);
        Assert.Equal(Centered(1560, 540, 80, 80), ScreenRect("Crosshair"));
    }

    [Fact]
    public void CrosshairAndGun_DrawAFallbackWhenTheirImageIsMissing()
    {
        // Works on a copy of the assets so that deleting the two images leaves the shared copy
        // intact.
        string assets = CopyAssets();
        File.Delete(Path.Combine(assets, "images", "crosshair.png"));
        File.Delete(Path.Combine(assets, "images", "gun.png"));

        StartShootingLevel();

        Texture2D crosshair = Get<Image>("Crosshair").sprite.texture;
        // Index 32 * 64 + 32 is row 32, column 32 of the 64 × 64 fallback texture, its centre,
        // which must be drawn red; the gun fallback has grey at row 16, column 50.
        Assert.Equal(new Color(1f, 0f, 0f, 0.9f), crosshair.GetPixels()[32 * 64 + 32]);
        Texture2D gun = Get<Image>("GunSprite").sprite.texture;
        Assert.Equal(Color.gray, gun.GetPixels()[16 * 64 + 50]);
        // One download error per missing image.
        Assert.Equal(2, Errors.Count(e => e.Contains("Échec téléchargement")));
    }

    [Fact]
    public void Gun_FollowsThePointerWithItsOffset_InsideItsBoundary_AndFadesDuringFeedback()
    {
        StartShootingLevel();
        Assert.Equal(64, Get<Image>("GunSprite").sprite.texture.width);

        Host.Move(1000, 500);
        Host.Wait(0.1f);
        // The gun keeps an offset of (-50, -30) from the pointer: pointer (1000, 500) puts its
        // centre at (950, 470).
        Assert.Equal(Centered(950, 470, 160, 100), ScreenRect("GunSprite"));
        Host.Move(0, 0);
        Host.Wait(0.1f);
        // Corner pointers clamp the centre to the boundary: x stays between 80 and 1840, half the
        // 160 width inside each screen edge, and y between 90 and 1030.
        Assert.Equal(Centered(80, 90, 160, 100), ScreenRect("GunSprite"));
        Host.Move(1920, 1080);
        Host.Wait(0.1f);
        Assert.Equal(Centered(1840, 1030, 160, 100), ScreenRect("GunSprite"));

        Host.Click(360, 540);
        Host.Wait(0.5f);
        Assert.Equal(0f, Get<CanvasGroup>("GunSprite").alpha);
        Host.Click(960, 100);
        Host.Wait(0.5f);
        Assert.Equal(1f, Get<CanvasGroup>("GunSprite").alpha);

        Screen.SetResolution(960, 540, false);
        Host.Move(480, 270);
        Host.Wait(0.1f);
        // At half resolution the sprite is 80 × 50, half its size, but the offset from pointer
        // (480, 270) is still (-50, -30).
        Assert.Equal(Centered(430, 240, 80, 50), ScreenRect("GunSprite"));
        Get<Canvas>("Canvas").renderMode = RenderMode.ScreenSpaceCamera;
        Host.Wait(0.1f);
        Assert.Equal(Centered(430, 240, 80, 50), ScreenRect("GunSprite"));
    }

    [Fact]
    public void Gun_RotatesShowsOnlyOverZones_AndDrawsItsDebugOverlay()
    {
        StartShootingLevel();
        GunSpriteManager gun = Object.FindFirstObjectByType<GunSpriteManager>();

        gun.SetRotationEnabled(true);
        Host.Move(1000, 500);
        Host.Wait(1f);
        // Precision 0 rounds the angle to whole degrees; turning rotation off must reset the z
        // angle to zero at once.
        Assert.Equal(31f, Get<Transform>("GunSprite").eulerAngles.z, 0);
        gun.SetRotationEnabled(false);
        Assert.Equal(0f, Get<Transform>("GunSprite").eulerAngles.z, 3);

        Host.Move(960, 100);
        gun.SetAlwaysVisible(false);
        Host.Wait(0.5f);
        Assert.Equal(0f, Get<CanvasGroup>("GunSprite").alpha);
        Host.Move(960, 540);
        Host.Wait(0.5f);
        Assert.Equal(1f, Get<CanvasGroup>("GunSprite").alpha);

        gun.showBoundaryVisualization = true;
        Host.Wait(0.05f);
        // GUI rectangles have their origin at the top left, so Rect(80, 50, 1760, 940) covers
        // screen x 80 to 1840 and y 90 to 1030, the same limits that clamped the gun centre above.
        Assert.Contains(GUI.LastFrame, d => d.kind == "Box" && d.text == "Zone Pistolet" && d.rect.Equals(new Rect(80, 50, 1760, 940)));
        Assert.Contains(GUI.LastFrame, d => d.text == "Contraintes: ON");

        gun.TestBoundaryDirections();
        // The test probe at the left screen edge (0, 540) is logged as moved to x 80.
        Assert.True(Logged("[TEST] GAUCHE: (0.00, 540.00) → (80.00, 540.00)"));
    }

    [Fact]
    public void GunBoundary_AutomaticManualTooSmallAndDisabled()
    {
        Vector2 gunSize = new Vector2(100, 50);
        Vector2 screen = new Vector2(1920, 1080);

        // With automatic margins each margin grows by half the 100 × 50 gun: left 10 + 50 = 60,
        // bottom 0 + 25 = 25, right 1920 - 50 = 1870 and top 1080 - 20 - 25 = 1035.
        Assert.Equal(new Rect(60, 25, 1810, 1010), new GunBoundaryConfig { marginLeft = 10, marginTop = 20 }.GetConstrainedRect(gunSize, screen));
        // In manual mode the rectangle runs from 110 to 1820 in x and from 105 to 980 in y, each
        // edge 100 further in than the given margin.
        Assert.Equal(new Rect(110, 105, 1710, 875), new GunBoundaryConfig { useAutomaticMargins = false, marginLeft = 10, marginBottom = 5 }.GetConstrainedRect(gunSize, screen));
        // When a maximum is not above its minimum, the minimum is kept and that side gets a size
        // of 100.
        Assert.Equal(new Rect(500, 300, 100, 100), new GunBoundaryConfig { useAutomaticMargins = false, minX = 500, maxX = 400, minY = 300, maxY = 300 }.GetConstrainedRect(gunSize, screen));
        Assert.Equal(new Rect(0, 0, 1920, 1080), new GunBoundaryConfig { enableBoundaryConstraints = false }.GetConstrainedRect(gunSize, screen));
    }

    [Fact]
    public void Camera_KeepsSixteenByNine_WithPillarboxOrLetterboxBands()
    {
        Load("Player", 0.1f);
        Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
        Assert.Null(GameObject.Find("LetterboxBands"));
        Assert.Equal(Color.black, Camera.main.backgroundColor);

        Screen.SetResolution(2560, 1080, false);
        Host.Wait(0.1f);
        // At 2560 × 1080 the 16:9 view is 1920 wide, leaving two 320-pixel bands: 320 / 2560 =
        // 0.125 and 1920 / 2560 = 0.75.
        Assert.Equal(0.125f, Camera.main.rect.x, 3);
        Assert.Equal(0.75f, Camera.main.rect.width, 3);
        Assert.Equal(new Rect(0, 0, 320, 1080), ScreenRect("LeftBand"));
        Assert.Equal(new Rect(2240, 0, 320, 1080), ScreenRect("RightBand"));

        Screen.SetResolution(960, 720, false);
        Host.Wait(0.1f);
        // At 960 × 720 the 16:9 view is 540 high, leaving 90-pixel bands above and below, so the
        // top band starts at 720 - 90 = 630.
        Assert.Equal(0.125f, Camera.main.rect.y, 3);
        Assert.Equal(0.75f, Camera.main.rect.height, 3);
        Assert.Equal(new Rect(0, 630, 960, 90), ScreenRect("TopBand"));
        Assert.Null(GameObject.Find("LeftBand"));
    }
}
