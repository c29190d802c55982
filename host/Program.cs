// Plays Unity's part: builds the first scene, runs frames in real time and takes typed commands for input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Lookups add DeclaredOnly to these flags and climb BaseType themselves, so private and static
    /// members of base classes are reached one class at a time.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Frames left before the next command is taken; set by wait and lowered by one each frame.
    /// </summary>
    static int waitFrames;

    public static void Main(string[] args)
    {
        // Flags come in pairs with their values; an unknown flag is skipped with its value, and a
        // trailing flag without one is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--platform")
            {
                Engine.Platform = Enum.Parse<RuntimePlatform>(args[i + 1], true);
            }
            else if (args[i] == "--data")
            {
                Engine.PersistentDataPath = args[i + 1];
            }
            else if (args[i] == "--server")
            {
                NetworkManager.queryServerAddress = args[i + 1];
            }
        }
        Scene.Build();

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // A separate thread reads the console so a blocking ReadLine never stalls frames;
        // CompleteAdding at end of input lets the loop tell finished input from an empty queue.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        while (!Engine.QuitRequested)
        {
            // Frames are padded to about 33 ms: a frame whose work took 10 ms sleeps 23 ms, and
            // one that took 50 ms does not sleep. dt is read after the sleep, so it is about 0.033
            // or 0.05 seconds in these cases.
            int rest = 33 - (int)clock.ElapsedMilliseconds;
            if (rest > 0)
            {
                Thread.Sleep(rest);
            }
            float dt = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Engine.Update(dt);

            // One command between two frames, as a player could not do two things in the same frame.
            string command;
            // After wait 3, three frames pass with no command. The loop ends on end of input only
            // once the queue is empty, so queued lines still run first.
            if (waitFrames > 0)
            {
                waitFrames--;
            }
            else if (commands.TryTake(out command))
            {
                if (!Run(command.Trim()))
                {
                    break;
                }
            }
            else if (commands.IsCompleted)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Echoes the command and dispatches on its first word. Every exception is caught and printed
    /// so the frame loop goes on, and a reflected call's TargetInvocationException is unwrapped to
    /// show the game's own exception; a bare wait lands in the error branch.
    /// </summary>
    static bool Run(string command)
    {
        if (command.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + command);
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    waitFrames = int.Parse(words[1]);
                    break;
                case "key":
                    Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    break;
                case "show":
                    Show();
                    break;
                case "tap":
                    Tap(words[1], words.Skip(2).ToArray());
                    break;
                case "type":
                    // The raw command is split again into at most three parts so the typed text
                    // keeps its spaces: type X.field hello world gives hello world.
                    string[] parts = command.Split(' ', 3);
                    TypeText(parts[1], parts.Length > 2 ? parts[2] : "");
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine("[exception] " + e.InnerException);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return true;
    }

    // "Type#n.member": the n-th active component of that type, and the member name.
    static Component Target(string spec, out string member)
    {
        // The last dot splits the spec, so a full type name keeps its dots: MailItem#2.OnClick
        // gives member OnClick, type MailItem, index 2. With no dot the Substring below throws.
        int dot = spec.LastIndexOf('.');
        member = spec.Substring(dot + 1);
        string typeName = spec.Substring(0, dot);
        int n = 0;
        int hash = typeName.IndexOf('#');
        if (hash >= 0)
        {
            n = int.Parse(typeName.Substring(hash + 1));
            typeName = typeName.Substring(0, hash);
        }
        // Only components active in the hierarchy count, matched by exact short or full type name,
        // so a subclass does not answer to its base's name.
        List<Component> found = Engine.FindAll<Component>().Where(c => c.gameObject.activeInHierarchy && (c.GetType().Name == typeName || c.GetType().FullName == typeName)).ToList();
        if (n >= found.Count)
        {
            throw new Exception("no active " + typeName + "#" + n);
        }
        return found[n];
    }

    static void Tap(string spec, string[] args)
    {
        string name = spec.Substring(spec.LastIndexOf('.') + 1);
        // A model class takes a static call in place of a touch (e.g. "tap City.set_Level 4": the server's city level-up).
        Type model = typeof(City).Assembly.GetType(spec.Substring(0, spec.LastIndexOf('.')));
        // A type found in the game's assembly that is not a Component is called statically with no
        // instance; otherwise Target picks the component and throws when none is active.
        Component target = model != null && !typeof(Component).IsAssignableFrom(model) ? null : Target(spec, out name);
        // The first overload that fits the argument count, searching from the most derived class
        // up, is invoked and the rest are skipped.
        foreach (MethodInfo m in Methods(target != null ? target.GetType() : model, name))
        {
            ParameterInfo[] ps = m.GetParameters();
            // An overload fits when the arguments do not outnumber its parameters and every
            // parameter past them is optional; omitted ones take their defaults below.
            if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional))
            {
                continue;
            }
            object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = m.Invoke(m.IsStatic ? null : target, values);
            if (m.ReturnType != typeof(void))
            {
                Console.WriteLine(result);
            }
            return;
        }
        throw new Exception("no method " + name + " taking " + args.Length + " arguments on " + target.GetType().Name);
    }

    static IEnumerable<MethodInfo> Methods(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Any | BindingFlags.DeclaredOnly).Where(m => m.Name == name))
            {
                yield return m;
            }
        }
    }

    /// <summary>
    /// Enums parse by name ignoring case, and other types use the invariant culture, so 1.5 reads
    /// with a dot whatever the machine's locale.
    /// </summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void TypeText(string spec, string text)
    {
        string name;
        Component target = Target(spec, out name);
        object input = null;
        // From the most derived class up, a field of that name is tried before a property. The
        // climb stops at the first non-null value, so a field holding null lets a base class's
        // member answer.
        for (Type t = target.GetType(); t != null && input == null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            PropertyInfo p = f == null ? t.GetProperty(name, Any | BindingFlags.DeclaredOnly) : null;
            input = f != null ? f.GetValue(target) : p != null ? p.GetValue(target) : null;
        }
        if (input is UILabel)
        {
            // A label that an input writes into, as ActivityUI's cd-key field.
            ((UILabel)input).text = text;
            return;
        }
        if (!(input is UIInput))
        {
            throw new Exception("no UIInput " + name + " on " + target.GetType().Name);
        }
        ((UIInput)input).value = text;
    }

    // The stand-in screen: every visible page and the texts of its active labels. The engine puts a
    // page's filled fields beside its pageGameObject, so labels under the page's own object count too
    // unless a nested page owns them.
    static void Show()
    {
        // The launch page until the login page replaces it.
        GameObject launchPage = GameManager.Instance.gameLaunchUI.pageObject;
        if (launchPage.activeInHierarchy)
        {
            ShowPage("GameLaunchUI", launchPage.GetComponentsInChildren<UILabel>(false));
        }
        foreach (BaseUI page in Engine.FindAll<BaseUI>())
        {
            if (page.IsVisible)
            {
                // Labels under pageGameObject are joined with labels under the page's own object
                // whose nearest page is this one; ShowPage drops a label found both ways.
                ShowPage(page.GetType().Name, page.pageGameObject.GetComponentsInChildren<UILabel>(false)
                    .Concat(page.GetComponentsInChildren<UILabel>(false).Where(l => Owner(l.transform) == page)));
            }
        }
        // Resource popups float over the pages.
        foreach (ResourceChangeItem item in UISystem.Instance.resourceChangeItemList.Where(i => i.gameObject.activeInHierarchy))
        {
            Console.WriteLine("ResourceChangeItem " + item.icon.spriteName + " " + item.changeNumberLabel.text);
        }
        // A building's hammer and level-up burst are art, not labels: the building page names them.
        if (UISystem.Instance.buildingUI.IsVisible)
        {
            foreach (BuildingItem item in Engine.FindAll<BuildingItem>())
            {
                string art = (item.hammerRot.activeInHierarchy ? " hammer" : "") + (item.buildingLevelUpVFX.glow.gameObject.activeInHierarchy ? " level-up effect" : "");
                if (art.Length > 0)
                {
                    Console.WriteLine("BuildingItem " + item.titleLabel.text + ":" + art);
                }
            }
        }
    }

    static void ShowPage(string name, IEnumerable<UILabel> labels)
    {
        Console.WriteLine(name);
        // Empty texts are skipped, and each line of a multi-line text gets the same four-space
        // indent.
        foreach (UILabel label in labels.Distinct())
        {
            if (!string.IsNullOrEmpty(label.text))
            {
                Console.WriteLine("    " + label.text.Replace("\n", "\n    "));
            }
        }
    }

    static BaseUI Owner(Transform t)
    {
        // The search starts at the given transform itself and returns the nearest BaseUI above it,
        // or null at the root.
        BaseUI page = null;
        for (; t != null && page == null; t = t.parent)
        {
            page = t.gameObject.GetComponent<BaseUI>();
        }
        return page;
    }
}
