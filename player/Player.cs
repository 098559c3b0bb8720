// The start: does Unity's part for the game. It builds the Title, Main and MiniGame scenes in code, loads
// Title and runs one command a line from standard input, each followed by one second of frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Instance fields of every visibility, so Fill reaches private fields marked SerializeField
    /// and Get can read private references.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // How many elements a scene gives the serialized arrays and lists of these names.
    static readonly Dictionary<string, int> counts = new Dictionary<string, int> { { "cautionTexts", 2 }, { "petPos", 4 }, { "scene", 3 } };

    /// <summary>
    /// Reads commands until standard input ends or a line reads quit; an empty result prints
    /// nothing, so commands such as key or wait leave no line.
    /// </summary>
    public static void Main(string[] args)
    {
        // Start runs before the first command is read, so the Title scene has already had its
        // first second of frames.
        Start(args.Contains("--editor"));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var output = Run(line.Trim());
            if (output != "")
            {
                Console.WriteLine(output);
            }
        }
    }

    // --editor runs as in the Windows editor, where the game's Debug output shows.
    public static void Start(bool editor)
    {
        // Set before any scene loads, so scripts see the chosen platform from their first frame.
        Application.platform = editor ? RuntimePlatform.WindowsEditor : RuntimePlatform.LinuxPlayer;
        // Engine.Start below loads Title by this name, so the builders are registered first.
        Engine.scenes["Title"] = BuildTitle;
        Engine.scenes["Main"] = BuildMain;
        Engine.scenes["MiniGame"] = BuildMiniGame;
        Engine.Start("Title");
        Frames(60);
    }

    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    public static string Run(string command)
    {
        // At most three parts, so the text of a type command keeps its spaces: "type box a b c"
        // gives the text "a b c".
        var words = command.Split(' ', 3);
        var output = "";
        switch (words[0])
        {
            case "click":
                var button = Find<Button>(words[1]);
                // A button that is missing, inactive or not interactable is reported rather than
                // clicked, as a player could not press it.
                if (button != null && button.interactable)
                {
                    Invoke(button.onClick.Invoke);
                }
                else
                {
                    output = "no button to click: " + words[1];
                }
                break;
            case "type":
                var field = Find<TMP_InputField>(words[1]);
                if (field == null)
                {
                    output = "no input field: " + words[1];
                    break;
                }
                // A type command with no text clears the field.
                field.text = words.Length > 2 ? words[2] : "";
                // The end-of-edit listeners added in BuildTitle and BuildMain are raised here with
                // the new text, as when a player leaves the field.
                Invoke(() => field.onEndEdit.Invoke(field.text));
                break;
            case "call":
                var name = words[1].Split('.');
                // The first component, among active objects in Engine.objects order, whose type
                // name matches exactly without namespace; "call UIManager.PurchaseFood" finds the
                // UIManager built in BuildMain.
                var target = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(c => c.GetType().Name == name[0]);
                // Only a public method without parameters is found; a missing component or method
                // is reported as nothing to call.
                var method = target?.GetType().GetMethod(name[1], Type.EmptyTypes);
                if (method == null)
                {
                    output = "nothing to call: " + words[1];
                    break;
                }
                // Reflection wraps what the method throws in a TargetInvocationException, which
                // Invoke unwraps before logging.
                Invoke(() => method.Invoke(target, null));
                break;
            case "screen":
                Screen.width = int.Parse(words[1]);
                Screen.height = int.Parse(words[2]);
                break;
            case "axis":
                // An axis keeps this value until it is set again.
                Input.axes[words[1]] = float.Parse(words[2]);
                break;
            case "key":
                // A key command toggles the key: the first "key Space" presses it, the second
                // releases it.
                if (!Input.keys.Remove(words[1]))
                {
                    Input.keys.Add(words[1]);
                }
                break;
            case "wait":
                // Seconds become frames at 60 a second, truncated: "wait 0.5" runs 30 frames, and
                // 60 more follow below, 90 in all.
                Frames((int)(float.Parse(words[1]) * 60));
                break;
            case "show":
                output = Show();
                break;
            default:
                output = "commands: click NAME, type NAME TEXT, call TYPE.METHOD, screen W H, axis NAME VALUE, key NAME, wait SECONDS, show, quit";
                break;
        }
        // Every command, errors included, is followed by one second of frames; the text of show is
        // taken before them.
        Frames(60);
        return output;
    }

    // What a script throws is logged, and the game goes on, as in Unity.
    static void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            // Unwrapping logs the script's own exception instead of the reflection wrapper that
            // call adds.
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    // An active component on the object of this name, or at this path below an object of the path's first name.
    public static T Find<T>(string path) where T : Component
    {
        // Only the first name is matched against object names; the rest goes to Transform.Find, so
        // "Canvas/Panel/OK" searches below each object named Canvas.
        var names = path.Split('/', 2);
        foreach (var gameObject in Engine.objects.Where(o => o.name == names[0]))
        {
            var found = names.Length == 1 ? gameObject.transform : gameObject.transform.Find(names[1]);
            // Same-named objects are tried in turn, so an inactive match does not hide an active
            // one later in the list.
            if (found != null && found.gameObject.activeInHierarchy && found.GetComponent<T>() != null)
            {
                return found.GetComponent<T>();
            }
        }
        return null;
    }

    public static string Show()
    {
        var text = new StringBuilder($"Scene {Engine.sceneName}, time scale {Time.timeScale}, gravity {Physics.gravity}\n");
        // Only parentless objects start a tree; their children are reached by the recursion below.
        foreach (var root in Engine.objects.Where(o => o.transform.parent == null))
        {
            Show(root.transform, "", text);
        }
        return text.ToString().TrimEnd();
    }

    static void Show(Transform transform, string indent, StringBuilder text)
    {
        // An inactive object is left out with its whole subtree, even where its children are
        // active themselves.
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        text.Append(indent + transform.name);
        foreach (var component in transform.gameObject.components)
        {
            // Only these component types add a value to the line; any other adds nothing.
            text.Append(component switch
            {
                TextMeshProUGUI label => $" \"{label.text}\"",
                TMP_InputField field => $" [{field.text}]",
                Slider slider => $" {slider.value:F2}",
                Camera camera => $" rect {camera.rect}",
                CinemachineVirtualCamera virtualCamera => $" follows {virtualCamera.Follow?.name}",
                _ => ""
            });
        }
        // Exact comparison, so scale and position are printed whenever they differ from the
        // defaults at all.
        if (!transform.localScale.Equals(Vector3.one))
        {
            text.Append($" scale {transform.localScale}");
        }
        if (!transform.position.Equals(Vector3.zero))
        {
            text.Append($" at {transform.position}");
        }
        text.AppendLine();
        // Enumerating a Transform yields its direct children.
        foreach (Transform child in transform)
        {
            Show(child, indent + "  ", text);
        }
    }

    static void BuildTitle()
    {
        // Build returns components in the order of the types, so index 0 is the TitleManager; the
        // end-of-edit listeners call its handlers and drop the text.
        var title = (TitleManager)Build(typeof(TitleManager), typeof(SE), typeof(BGM), typeof(PlayFabController))[0];
        Get<TMP_InputField>(title, "nameInputField").onEndEdit.AddListener(text => title.EndedName());
        Get<TMP_InputField>(title, "birthdayInputField").onEndEdit.AddListener(text => title.EndedBirthday());
        Get<TMP_InputField>(title, "birthmonthInputField").onEndEdit.AddListener(text => title.EndedBirthmonth());
    }

    static void BuildMain()
    {
        // Made before Build, so fields of type Camera in the Main scripts find this root camera
        // instead of getting a new one.
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        var ui = (UIManager)Build(typeof(UIManager), typeof(GameController), typeof(StaminaManager), typeof(StaminaManager3), typeof(SetupNativeLeakDetection))[0];
        // Added after Build, so Fill gives a Camera field the Main Camera's own Camera; objects
        // for its other fields go under the camera.
        var keeper = camera.AddComponent<AspectKeeper>();
        Fill(keeper, camera.transform, "");
        // Set after Fill, which would otherwise overwrite the field.
        keeper.GetType().GetField("aspectVec", Fields).SetValue(keeper, new Vector2(16f, 9f));

        // Four names, one per element that counts gives petPos, in the same order.
        ui.GetType().GetField("petPosName", Fields).SetValue(ui, new List<string> { "Dog", "Cat", "Bunny", "Hamster" });
        var petPos = Get<List<GameObject>>(ui, "petPos");
        for (var i = 0; i < petPos.Count; i++)
        {
            // Pets stand 3 apart on a row at y -2: x is -4.5, -1.5, 1.5 and 4.5 for i from 0 to 3.
            petPos[i].transform.position = new Vector3(i * 3f - 4.5f, -2f, 0f);
        }
        Get<TMP_InputField>(ui, "petNameInput").onEndEdit.AddListener(text => ui.FinishedName());
        Get<Button>(ui, "foodButton").onClick.AddListener(ui.PurchaseFood);
        Get<Button>(ui, "food3Button").onClick.AddListener(ui.PurchaseFood3);
    }

    static void BuildMiniGame()
    {
        // Index 2 is SpotLights, the third type passed.
        var spotLights = (SpotLights)Build(typeof(BoxMove), typeof(PanelController), typeof(SpotLights))[2];
        spotLights.targetTag = "Player";
    }

    static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, Fields).GetValue(owner);
    }

    // An object a component, named after its type; then each serialized field filled as the scene would fill it.
    static List<Component> Build(params Type[] types)
    {
        // Every object is made before any field is filled, so a field of a sibling's type is given
        // that sibling, wherever it stands in the list.
        var scene = types.Select(type => new GameObject(type.Name).AddComponent(type)).ToList();
        foreach (var component in scene)
        {
            Fill(component, component.transform, "");
        }
        return scene;
    }

    static void Fill(object owner, Transform parent, string prefix)
    {
        // As Unity serializes: instance fields that are public or marked SerializeField.
        foreach (var field in owner.GetType().GetFields(Fields).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
        {
            // A null from Make keeps the field's current value, such as a number or an
            // initializer.
            field.SetValue(owner, Make(field.FieldType, prefix + field.Name, parent) ?? field.GetValue(owner));
        }
    }

    // A new object named after the field, with the field's component, unless the scene has one on an object of its own.
    static object Make(Type type, string name, Transform parent)
    {
        // A serialized string starts empty, not null.
        if (type == typeof(string))
        {
            return "";
        }
        // Arrays and List<T>: the count comes from counts by the full name, 0 if absent; elements
        // are named by index, so petPos gives petPos0 to petPos3.
        if (typeof(IList).IsAssignableFrom(type))
        {
            var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            counts.TryGetValue(name, out var count);
            var list = type.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
            for (var i = 0; i < count; i++)
            {
                var item = Make(element, name + i, parent);
                if (type.IsArray)
                {
                    list[i] = item;
                }
                else
                {
                    list.Add(item);
                }
            }
            return list;
        }
        // Structs marked Serializable are filled field by field under names like "name.field",
        // which also key counts.
        if (type.IsValueType && !type.IsPrimitive && type.IsDefined(typeof(SerializableAttribute)))
        {
            var value = Activator.CreateInstance(type);
            Fill(value, parent, name + ".");
            return value;
        }
        // Any other type, primitives and plain classes included, gets null and so keeps its value.
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            return null;
        }
        // A component type already on some parentless object is shared, which is how scripts built
        // side by side reach each other; GameObject and Transform fields always get a new child.
        var root = type == typeof(GameObject) || type == typeof(Transform) ? null : Engine.objects.Where(o => o.transform.parent == null).Select(o => o.components.FirstOrDefault(type.IsInstanceOfType)).FirstOrDefault(c => c != null);
        if (root != null)
        {
            return root;
        }
        // The new object sits under parent, named by the field path.
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : child.AddComponent(type);
    }
}
