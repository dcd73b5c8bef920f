/*
 * Drives the game from the console: options may seed Unity's Random and choose the leaderboard
 * server, the scene is built and one frame run, then each non-blank input line is echoed and
 * handed to Run. Run maps a verb and up to two arguments onto the host's frame, key, click and
 * touch calls, or onto objects found by name: pressing a Button, filling an InputField, listing
 * what is shown, invoking a ContextMenu method or setting a public field by reflection. Bad
 * numbers, key names or missing words are reported and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. Builds the scene, runs its first frame, then reads typed
/// commands, one a line, until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string server = SceneBuilder.DefaultServer;
        // Options are read in pairs, because the index jumps past each value. An option with
        // nothing after it, such as a lone trailing --seed, is never read. With --seed 7 --server
        // URL the loop only looks at i = 0 and i = 2.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            // A seed that is not an integer throws here, outside the command loop's catch, so the
            // program stops before the scene is built.
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else if (args[i] == "--server") server = args[++i];
        }
        SceneBuilder.Build(server);
        // One frame runs before the first command, so scripts woken by Build have had Start and
        // one Update and a first screen listing shows the opening state.
        EngineHost.Frame();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(line.Trim());
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Bad command: " + e.Message);
            }
        }
    }

    public static void Run(string line)
    {
        // The line splits into at most three pieces, and the last keeps the rest of the line with
        // its spaces. "type PlayerNameInput big bird" gives the text "big bird", and "set Spinner
        // maxRotationSpeedZ 120" hands "maxRotationSpeedZ 120" to Set to split again. A missing
        // word makes words[1] or words[2] throw IndexOutOfRangeException, which Main reports.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Length > words[0].Length ? line.Substring(words[0].Length + 1) : "";
        switch (words[0])
        {
            case "wait":
                // Seconds become whole frames at 60 a second: wait 0.5 runs 30 frames, and wait
                // 0.001 rounds to none.
                EngineHost.Run(Number(words[1]));
                break;
            case "key":
                // Key names match KeyCode ignoring case. With no hold time given, the key is held
                // for a single frame.
                EngineHost.Key(Enum.Parse<KeyCode>(words[1], true), words.Length > 2 ? Number(words[2]) : 0f);
                break;
            case "click":
                EngineHost.Click();
                break;
            case "touch":
                EngineHost.Touch();
                break;
            case "press":
                Button button = Find(words[1])?.GetComponent<Button>();
                // Only an active, enabled button counts, so one on a hidden panel reports as not
                // on screen. After its listeners run, a frame follows so scripts react in Update
                // before the next command.
                if (button == null || !button.gameObject.activeInHierarchy || !button.enabled)
                    Console.WriteLine(words[1] + " is not on screen");
                else
                {
                    button.onClick.Invoke();
                    EngineHost.Frame();
                }
                break;
            case "type":
                InputField field = Find(words[1])?.GetComponent<InputField>();
                if (field == null || !field.gameObject.activeInHierarchy) Console.WriteLine(words[1] + " is not on screen");
                else field.text = words.Length > 2 ? words[2] : "";
                break;
            case "screen":
                Screen();
                break;
            case "menu":
                Menu(Find(words[1]), words[1], words.Length > 2 ? words[2] : "");
                break;
            case "select":
                if (Find(words[1]) is GameObject selected) EngineHost.SendMessage(selected, "OnDrawGizmosSelected");
                else Console.WriteLine("No object " + words[1]);
                break;
            case "set":
                Set(Find(words[1]), words[1], words[2]);
                break;
            default:
                Console.WriteLine("Commands: wait S | key NAME [S] | click | touch | press OBJECT | type OBJECT TEXT | screen | menu OBJECT ITEM | select OBJECT | set OBJECT FIELD VALUE");
                break;
        }
    }

    /// <summary>
    /// Invariant culture, so the point is the decimal separator whatever the machine's locale.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>The object of that name, one active in the hierarchy first.</summary>
    public static GameObject Find(string name) =>
        EngineHost.Objects.Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1).FirstOrDefault();

    private static void Screen()
    {
        // Lists only active objects, in EngineHost.Objects order, showing their enabled Text
        // components and enabled sprites. Positions print with two decimals.
        foreach (GameObject go in EngineHost.Objects.Where(go => go.activeInHierarchy))
        {
            foreach (Text text in go.GetComponents<Text>())
                if (text.enabled) Console.WriteLine($"Text {go.name}: {text.text}");
            if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && sprite.enabled)
                Console.WriteLine($"Sprite {go.name} at {go.transform.position}");
        }
    }

    private static void Menu(GameObject target, string name, string item)
    {
        // Takes the first instance method, public or not, on any of the object's scripts whose
        // ContextMenu item matches the text exactly, case included. That method is called with no
        // arguments. A null target or no match prints the message.
        var found = target?.GetComponents<MonoBehaviour>()
            .SelectMany(script => script.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m.GetCustomAttribute<ContextMenuAttribute>()?.menuItem == item)
                .Select(m => (script, method: m)))
            .FirstOrDefault();
        MethodInfo method = found?.method;
        method?.Invoke(found.Value.script, null);
        if (method == null) Console.WriteLine($"No context menu item '{item}' on {name}");
    }

    private static void Set(GameObject target, string name, string assignment)
    {
        string[] parts = assignment.Split(' ', 2);
        FieldInfo field = null;
        // The lambda records each lookup in field, and FirstOrDefault stops at the first script
        // with a public field of that exact name, so field belongs to owner.
        MonoBehaviour owner = target?.GetComponents<MonoBehaviour>().FirstOrDefault(script => (field = script.GetType().GetField(parts[0])) != null);
        if (owner == null)
        {
            Console.WriteLine($"No script on {name} has a field {parts[0]}");
            return;
        }
        string value = parts.Length > 1 ? parts[1] : "";
        // Enums parse by name ignoring case, and strings keep the text as typed (empty if none was
        // given). Anything else goes through Convert.ChangeType in invariant culture, so "1.5"
        // gives a float field 1.5.
        object converted = field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true)
            : field.FieldType == typeof(string) ? value
            : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture);
        field.SetValue(owner, converted);
        Console.WriteLine($"{name}.{field.Name} = {converted}");
    }
}
