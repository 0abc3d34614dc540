/*
 * Reads text commands from standard input and drives the scenes with them in place of the engine's
 * own loop. Main picks a save folder, Start points persistent data there, registers the scenes and
 * loads Intro, and then each input line goes to Execute. Execute splits the line on whitespace and
 * dispatches on its first word to Wait, Tap, Drag, Contact, Move, Set or Show. A missing object,
 * collider, component or field is thrown as NotFound by Find, ColliderOf and Set, and Execute
 * prints it as one line. Show, with Describe, Name and Value, turns an object and its components
 * into readable text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. Registers the scenes, loads the first one and reads
/// commands, one a line, until the end of input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Simulated seconds per Step call; Wait converts a duration into a whole number of these 1/60
    /// s frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public static void Main()
    {
        // The MONKEY_SAVE_DIR environment variable wins when set; otherwise a "save" folder under
        // the current directory is used.
        string saveDir = Environment.GetEnvironmentVariable("MONKEY_SAVE_DIR")
            ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
        Start(saveDir);
        // The loop ends when ReadLine returns null at end of input; blank lines still reach
        // Execute, which ignores them.
        string line;
        while ((line = Console.ReadLine()) != null) Execute(line);
    }

    public static void Start(string saveDir)
    {
        // CreateDirectory does nothing when the folder already exists, so a second run reuses the
        // same folder.
        Directory.CreateDirectory(saveDir);
        // The data path is set before scenes are registered and the first one loads, so anything
        // Intro reads from persistent data resolves under saveDir.
        Engine.SetPersistentDataPath(saveDir);
        Scenes.Register();
        Engine.LoadScene("Intro");
    }

    /// <summary>
    /// Invariant culture keeps "1.5" a valid number whatever the machine's locale is.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Runs one command; an unknown command or path prints one line and the run goes on.
    /// </summary>
    public static void Execute(string line)
    {
        // A null separator array splits on any whitespace and RemoveEmptyEntries drops the gaps,
        // so "tap  A   B" yields exactly three words.
        string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # are skipped without echo.
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        // Echoing first puts every printed result under the command that produced it.
        Engine.Print("> " + line.Trim());
        try
        {
            switch (a[0])
            {
                case "wait":
                    // For example "wait 0.5" runs 30 frame steps.
                    Wait(float.Parse(a[1], Inv));
                    break;
                case "tap":
                    Tap(a[1], a[2]);
                    break;
                case "drag":
                    Drag(a[1], float.Parse(a[2], Inv), float.Parse(a[3], Inv));
                    break;
                case "touch":
                case "leave":
                    // The normal is optional and needs both numbers: "touch A B 0 1" gives (0, 1),
                    // while "touch A B 0" has only four words and uses zero.
                    Vector2 n = a.Length > 4 ? new Vector2(float.Parse(a[3], Inv), float.Parse(a[4], Inv)) : Vector2.zero;
                    // The same handler serves both words; only "touch" counts as entering contact.
                    Contact(a[1], a[2], n, a[0] == "touch");
                    break;
                case "move":
                    Move(a[1], float.Parse(a[2], Inv), float.Parse(a[3], Inv));
                    break;
                case "set":
                    // Words after the field name are rejoined with single spaces, so a value may
                    // contain spaces; with no value words the count is 0 and the value is an empty
                    // string.
                    Set(a[1], a[2], a[3], string.Join(" ", a, 4, a.Length - 4));
                    break;
                case "show":
                    Engine.Print(Show(a[1]));
                    break;
                default:
                    Engine.Print("unknown command: " + a[0]);
                    break;
            }
        }
        catch (NotFound e)
        {
            Engine.Print(e.Message);
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            // A missing word indexes past the array and a bad number fails to parse; both print
            // the whole line, while any other exception propagates to the caller.
            Engine.Print("bad arguments: " + line.Trim());
        }
    }

    /// <summary>
    /// Private exception whose message is exactly the line Execute prints.
    /// </summary>
    class NotFound : Exception
    {
        public NotFound(string message) : base(message) { }
    }

    static GameObject Find(string path)
    {
        GameObject go = Engine.Find(path);
        // Every lookup by path funnels through here, so a null from the engine always becomes a
        // printed "no object" line instead of a null reference later.
        if (go == null) throw new NotFound("no object " + path);
        return go;
    }

    static Collider2D ColliderOf(string path)
    {
        Collider2D[] all = Find(path).GetComponents<Collider2D>();
        if (all.Length == 0) throw new NotFound("no collider on " + path);
        // The first enabled collider is preferred; if all are disabled the first one is used
        // anyway, so a disabled collider can still be named in a contact.
        return Array.Find(all, c => c.enabled) ?? all[0];
    }

    public static void Wait(float seconds)
    {
        // Rounds to the nearest frame count, so "wait 1" gives 60 steps; zero or negative
        // durations give no steps.
        int frames = (int)Math.Round(seconds / FrameTime);
        for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
    }

    /// <summary>
    /// A button wired in the scene is pressed: the message goes to that object.
    /// </summary>
    public static void Tap(string path, string method)
    {
        GameObject go = Find(path);
        // An object hidden by itself or any parent gets no message; a false return from Send is
        // reported as the method missing.
        if (!go.activeInHierarchy) Engine.Print(path + " is inactive");
        else if (!Engine.Send(go, method, null)) Engine.Print("no " + method + " on " + path);
    }

    /// <summary>
    /// A drag on a UI object: begin, drag by (dx, dy), end.
    /// </summary>
    public static void Drag(string path, float dx, float dy)
    {
        GameObject go = Find(path);
        // One event object serves all three phases, so OnEndDrag sees the same delta as OnDrag,
        // and begin handlers see the default delta.
        PointerEventData e = new PointerEventData();
        foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
        e.delta = new Vector2(dx, dy);
        // The whole (dx, dy) movement arrives as a single OnDrag call.
        foreach (IDragHandler h in go.GetComponents<IDragHandler>()) h.OnDrag(e);
        foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
    }

    public static void Contact(string path, string other, Vector2 normal, bool enter)
    {
        // Both colliders are resolved first, so a missing one throws NotFound before the engine is
        // called.
        Engine.Print(Engine.Contact(ColliderOf(path), ColliderOf(other), normal, enter));
    }

    public static void Move(string path, float x, float y)
    {
        Transform t = Find(path).transform;
        // Only x and y change; z is kept, and the position is in world space.
        t.position = new Vector3(x, y, t.position.z);
    }

    /// <summary>
    /// What an animation curve or event sets: a field of one of the object's scripts.
    /// </summary>
    public static void Set(string path, string component, string field, string value)
    {
        GameObject go = Find(path);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Components are matched by short type name, and only the first match is used: a
            // missing field on it throws even if a later component has the same name.
            if (c.GetType().Name != component) continue;
            // Public and private instance fields of the runtime type are searched; properties are
            // not.
            FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null) throw new NotFound("no field " + field + " on " + component);
            Type t = f.FieldType;
            // Enums parse by member name; other types go through Convert with invariant culture,
            // so "true" sets a bool and "0.5" a float, and a bad number reaches Execute as
            // FormatException.
            f.SetValue(c, t.IsEnum ? Enum.Parse(t, value) : Convert.ChangeType(value, t, Inv));
            return;
        }
        // Reached only when no component on the object has that type name.
        throw new NotFound("no " + component + " on " + path);
    }

    /// <summary>
    /// The object: active state, position, and each component's state and public fields.
    /// </summary>
    public static string Show(string path)
    {
        GameObject go = Find(path);
        StringBuilder sb = new StringBuilder();
        // The header line: full path, whether the object is active in the hierarchy, its tag and
        // world position.
        sb.Append(Engine.PathOf(go)).Append(go.activeInHierarchy ? ": active" : ": inactive");
        sb.Append(", tag ").Append(go.tag).Append(", at ").Append(go.transform.position);
        foreach (Component c in go.GetComponents<Component>())
        {
            // One indented line per component, its type name followed by Describe's text.
            sb.Append("\n  ").Append(c.GetType().Name).Append(':').Append(Describe(c));
        }
        if (go.transform.childCount > 0)
        {
            sb.Append("\n  children:");
            // Only direct children are listed, and "(off)" reflects each child's own active flag,
            // not its parents'.
            foreach (Transform child in go.transform) sb.Append(' ').Append(child.name).Append(child.gameObject.activeSelf ? "" : " (off)");
        }
        return sb.ToString();
    }

    /// <summary>
    /// The checks are independent, so a component matching several types collects each part: an
    /// Image shows its sprite and, as a Graphic, its alpha; a RectTransform shows its size and, as
    /// a Transform, its local position and scale.
    /// </summary>
    static string Describe(Component c)
    {
        StringBuilder sb = new StringBuilder();
        if (c is Behaviour && !((Behaviour)c).enabled) sb.Append(" disabled;");
        if (c is RectTransform) sb.Append(" size ").Append(((RectTransform)c).sizeDelta);
        if (c is Transform) sb.Append(" local ").Append(((Transform)c).localPosition).Append(", scale ").Append(((Transform)c).localScale);
        if (c is Text) sb.Append(" \"").Append(((Text)c).text).Append('"');
        if (c is Image) sb.Append(" sprite ").Append(Name(((Image)c).sprite));
        // Alpha is printed with two decimals, so 0.5 shows as "0.50".
        if (c is Graphic) sb.Append(", alpha ").Append(((Graphic)c).color.a.ToString("0.00", Inv));
        if (c is SpriteRenderer) sb.Append(" sprite ").Append(Name(((SpriteRenderer)c).sprite));
        if (c is Renderer) sb.Append(((Renderer)c).enabled ? " on" : " off");
        if (c is Animator) sb.Append(" state ").Append(((Animator)c)._state ?? "none");
        if (c is AudioSource) sb.Append(" clip ").Append(Name(((AudioSource)c).clip));
        if (c is ParticleSystem) sb.Append(" played ").Append(((ParticleSystem)c)._plays).Append(", emission ").Append(((ParticleSystem)c).enableEmission ? "on" : "off");
        if (c is Rigidbody2D) sb.Append(" velocity ").Append(((Rigidbody2D)c).velocity).Append(", gravity ").Append(((Rigidbody2D)c).gravityScale.ToString(Inv));
        if (c is Collider2D) sb.Append(((Collider2D)c).isTrigger ? " trigger," : "").Append(" bounds ").Append(((Collider2D)c).bounds);
        if (c is SkeletonAnimation)
        {
            Spine.AnimationState state = ((SkeletonAnimation)c).state;
            // One entry per track the animation state reports, with that track's current entry.
            foreach (int track in state.Tracks) sb.Append(" track ").Append(track).Append(": ").Append(state.GetCurrent(track)).Append(';');
        }
        // Public fields are listed only for component types outside the engine's assembly, so
        // script fields appear while engine types show just the parts above.
        if (c.GetType().Assembly != typeof(Engine).Assembly)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                sb.Append(' ').Append(f.Name).Append('=').Append(Value(f.GetValue(c))).Append(';');
            }
        }
        return sb.ToString();
    }

    static string Name(UnityEngine.Object o)
    {
        return o == null ? "none" : o.name;
    }

    static string Value(object v)
    {
        // Engine objects print by name instead of being expanded, and a null reference falls
        // through to the "null" case.
        if (v is UnityEngine.Object) return Name((UnityEngine.Object)v);
        if (v == null) return "null";
        if (v is Delegate) return "set";
        if (v is string) return "\"" + v + "\"";
        // Floats use at most three decimals: 1.5 prints "1.5", 2 prints "2", 0.12345 prints
        // "0.123".
        if (v is float) return ((float)v).ToString("0.###", Inv);
        if (v is IList)
        {
            StringBuilder sb = new StringBuilder("[");
            // A separator goes in once something follows the opening bracket; nested lists
            // recurse, so [1, [2, 3]] prints as such.
            foreach (object item in (IList)v) sb.Append(sb.Length > 1 ? ", " : "").Append(Value(item));
            return sb.Append(']').ToString();
        }
        // Everything else, such as ints, bools, enums and vectors, uses its invariant-culture
        // string form.
        return Convert.ToString(v, Inv);
    }
}
