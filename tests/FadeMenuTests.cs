/*
 * Drives FadeChange and MenuCtrl directly through EngineLoop and Input, without the host: the fade
 * test steps frames until a flag clears, and the menu test sets one frame of keys or a click and
 * reads the action GetAction returns. Each test calls EngineLoop.Reset before it builds its
 * objects, and the menu helpers share the static menu field.
 */
using UnityEngine;
using Xunit;

public class FadeMenuTests
{
    /// <summary>
    /// Steps until the flag clears, at most 41 frames, so a fade that never ends returns 41 and
    /// fails the 1 to 40 range.
    /// </summary>
    private static int FramesWhile(System.Func<bool> flag)
    {
        int frames = 0;
        while (flag() && frames <= 40)
        {
            EngineLoop.Step();
            frames++;
        }
        return frames;
    }

    [Fact]
    public void FadeEndsWithin40FramesAndClearsItsFlag()
    {
        EngineLoop.Reset();
        // GetComponent adds a SpriteRenderer when there is none, so cover is the object's
        // renderer, whose alpha the asserts read.
        SpriteRenderer cover = new GameObject("Fade").AddComponent<FadeChange>().GetComponent<SpriteRenderer>();
        FadeChange.isFadeIn = true;
        Assert.InRange(FramesWhile(() => FadeChange.isFadeIn), 1, 40);
        Assert.Equal(0f, cover.color.a);

        FadeChange.isFadeOut = true;
        Assert.InRange(FramesWhile(() => FadeChange.isFadeOut), 1, 40);
        Assert.Equal(1f, cover.color.a);

        // A fade-out ends a fade-in that is still running.
        FadeChange.isFadeIn = true;
        // The fade-out starts one frame into the fade-in.
        EngineLoop.Step();
        FadeChange.isFadeOut = true;
        FramesWhile(() => FadeChange.isFadeOut);
        Assert.False(FadeChange.isFadeIn);
        Assert.Equal(1f, cover.color.a);
    }

    private static MenuCtrl menu;

    /// <summary>
    /// Holds only that key while GetAction reads it, then clears the keys so the next call starts
    /// with nothing held.
    /// </summary>
    private static Enum.MenuActions Key(KeyCode key)
    {
        Input.SetFrame(new[] { key }, false, default);
        Enum.MenuActions a = menu.GetAction();
        Input.SetFrame(new KeyCode[0], false, default);
        return a;
    }

    /// <summary>
    /// A frame with the button down at the point, then one with it up at the same point.
    /// </summary>
    private static Enum.MenuActions Click(float x, float y)
    {
        Input.SetFrame(new KeyCode[0], true, new Vector3(x, y, 0f));
        Enum.MenuActions a = menu.GetAction();
        Input.SetFrame(new KeyCode[0], false, new Vector3(x, y, 0f));
        return a;
    }

    private static MenuCtrl NewMenu()
    {
        // The prefab is an empty template, and the clone gets its MenuCtrl when asked for it;
        // MCBorn runs before the layout calls.
        MenuCtrl m = Object.Instantiate(Resources.Load("Prefabs/Menu_Parent") as GameObject).GetComponent<MenuCtrl>();
        m.MCBorn();
        m.SetPosSca(0, 10, 196, 100);
        return m;
    }

    [Fact]
    public void MenuCursorFollowsLinksAndGivesEachAction()
    {
        EngineLoop.Reset();
        Screen.width = 480;
        Screen.height = 320;
        new GameObject("Main Camera").AddComponent<Camera>();
        menu = NewMenu();
        menu.SetBack(true);
        // Links run up, down, left, right, with -1 for none: horizon 0, A 1 and B 2 loop on Down
        // (0 to 1 to 2), and B's Right leads to A.
        menu.AddHorizon(0, 32, new[] { 2, 1, -1, -1 });
        menu.AddButtonText(0, 0, 184, 24, new[] { 0, 2, -1, -1 }, "A");
        menu.AddButtonText(0, -32, 184, 24, new[] { 1, 0, -1, 1 }, "B");
        menu.SetCursor(0);

        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.DownArrow));
        Assert.Equal(1, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.DownArrow));
        Assert.Equal(2, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.RightArrow));
        Assert.Equal(1, menu.GetCursor());
        // Left on a button that leads nowhere that way does nothing.
        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.LeftArrow));
        Assert.Equal(1, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.UpArrow));
        Assert.Equal(0, menu.GetCursor());
        // On the horizon Left and Right give actions and leave the cursor where it is.
        Assert.Equal(Enum.MenuActions.Left, Key(KeyCode.LeftArrow));
        Assert.Equal(Enum.MenuActions.Right, Key(KeyCode.RightArrow));
        Assert.Equal(0, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.Decision, Key(KeyCode.Return));
        Assert.Equal(Enum.MenuActions.Decision, Key(KeyCode.Space));
        Assert.Equal(Enum.MenuActions.Back, Key(KeyCode.Escape));
        Assert.Equal(Enum.MenuActions.Back, Key(KeyCode.Backspace));

        // 480x320 pixels over 4.8x3.2 units: the menu's centre is at pixel (240, 170).
        Assert.Equal(Enum.MenuActions.Decision, Click(240, 138));
        // B, placed 32 below the centre, is hit at y 138, and the click also moves the cursor to
        // it; the horizon, 32 above, sits at y 202, and its left and right halves give Left and
        // Right.
        Assert.Equal(2, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.Left, Click(200, 202));
        Assert.Equal(0, menu.GetCursor());
        Assert.Equal(Enum.MenuActions.Right, Click(280, 202));
        // A click at (326, 208) gives Back; one far outside the menu gives None.
        Assert.Equal(Enum.MenuActions.Back, Click(326, 208));
        Assert.Equal(Enum.MenuActions.None, Click(20, 20));

        // Without SetBack(true) nothing goes back.
        menu = NewMenu();
        // A button with no links, on a menu without a back.
        menu.AddButtonText(0, 0, 184, 24, new[] { -1, -1, -1, -1 }, "C");
        Assert.Equal(Enum.MenuActions.None, Key(KeyCode.Escape));
        Assert.Equal(Enum.MenuActions.None, Click(326, 208));
    }
}
