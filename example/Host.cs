/*
 * Runs the player's commands against the built scene: Run splits a line on spaces and dispatches
 * on the first word. Each input command ends in Engine.Frame with the step and what it built:
 * touches, a key, or a callback invoked as events. The wait command repeats plain frames. Find
 * looks objects up by name across Engine.All, and show prints the tree under Engine.Roots through
 * the recursive Show. Quit is raised by Application.quitting and cuts a wait short.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for a built scene: runs frames of a fixed step and feeds them the player's
/// input, one command a line (wait, click, touch, down, up, key, screen, show).
/// </summary>
public class Host
{
    public const float Step = 1f / 30f;

    public bool Quit { get; private set; }

    public Host() { Application.quitting += () => Quit = true; }

    public void Run(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' do nothing and run no frame.
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        switch (a[0])
        {
            case "wait":
                // Seconds are divided by Step and rounded: wait 0.5 gives 15 frames, while wait
                // 0.01 gives 0.3 and so no frame. The loop also stops as soon as Quit turns true.
                for (int i = (int)Math.Round(Number(a[1]) / Step); i > 0 && !Quit; i--) Engine.Frame(Step);
                break;
            case "click":
                // Only objects of that name that carry a Button are candidates, so a same-named
                // object without one can't shadow it.
                var button = Find(a[1], g => g.GetComponent<Button>() != null)?.GetComponent<Button>();
                if (button == null || !button.gameObject.activeInHierarchy || !button.IsInteractable())
                    Console.WriteLine("[host] no active, interactable button " + a[1]);
                else Engine.Frame(Step, events: button.onClick.Invoke);
                break;
            case "touch":
                // Words after the command come in fours (finger id, phase in any case, x, y):
                // "touch 0 began 100 200" has five words, and 5 / 4 gives 1 touch.
                var touches = Enumerable.Range(0, a.Length / 4).Select(i => new Touch
                {
                    fingerId = int.Parse(a[i * 4 + 1]),
                    phase = Enum.Parse<TouchPhase>(a[i * 4 + 2], true),
                    position = new Vector2(Number(a[i * 4 + 3]), Number(a[i * 4 + 4]))
                }).ToArray();
                Engine.Frame(Step, touches);
                break;
            case "down":
            case "up":
                var target = Find(a[1], g => g.activeInHierarchy);
                if (target == null) { Console.WriteLine("[host] no active object " + a[1]); break; }
                var data = new PointerEventData(EventSystem.current);
                Engine.Frame(Step, events: () =>
                {
                    // The command word picks the interface: down calls each IPointerDownHandler on
                    // the object, up each IPointerUpHandler, and children are not reached.
                    foreach (var h in target.GetComponents<IPointerDownHandler>()) if (a[0] == "down") h.OnPointerDown(data);
                    foreach (var h in target.GetComponents<IPointerUpHandler>()) if (a[0] == "up") h.OnPointerUp(data);
                });
                break;
            case "key":
                Engine.Frame(Step, keys: new[] { Enum.Parse<KeyCode>(a[1], true) });
                break;
            case "screen":
                Screen.width = int.Parse(a[1]);
                Screen.height = int.Parse(a[2]);
                if (a.Length > 3) Screen.dpi = Number(a[3]);
                Engine.Frame(Step);
                break;
            case "show":
                foreach (var root in Engine.Roots) Show(root, 0);
                break;
            default:
                Console.WriteLine("[host] unknown command " + a[0]);
                break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // The active one first, where several objects share the name.
    static GameObject Find(string name, Func<GameObject, bool> match)
    {
        // OrderBy on !activeInHierarchy puts false, which means the active objects, first; the
        // sort is stable, so ties keep Engine.All's order.
        return Engine.All().Where(g => g.name == name && match(g)).OrderBy(g => !g.activeInHierarchy).FirstOrDefault();
    }

    static void Show(GameObject go, int depth)
    {
        // This checks activeSelf, not activeInHierarchy, so a hidden object is left out along with
        // its whole subtree.
        if (!go.activeSelf) return;
        var line = new string(' ', depth * 2) + go.name;
        var text = go.GetComponent<Text>();
        if (text != null && text.text != "") line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        var image = go.GetComponent<Image>();
        // Sprites from Sprite.Create have an empty name, so their texture's size, such as 512x512,
        // is printed instead.
        if (image?.sprite != null) line += " sprite=" + (image.sprite.name != "" ? image.sprite.name : image.sprite.texture.width + "x" + image.sprite.texture.height);
        var button = go.GetComponent<Button>();
        if (button != null) line += button.IsInteractable() ? " [button]" : " [button, not interactable]";
        var animator = go.GetComponent<Animator>();
        if (animator?.state != null) line += " anim=" + animator.state;
        var scroll = go.GetComponent<ScrollRect>();
        if (scroll != null) line += " scroll=" + scroll.normalizedPosition;
        var camera = go.GetComponent<Camera>();
        if (camera != null) line += " background=" + camera.backgroundColor;
        var group = go.GetComponent<CanvasGroup>();
        // Alpha shows only below 1, to two decimals: 0.333 prints alpha=0.33.
        if (group != null && group.alpha < 1f) line += " alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
    }
}
