using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The host's commands, one a line: wait, show, press, type, drag, back, pause, resume, quit.
    /// </summary>
    public static class Commands
    {
        /// <summary>Carries out one command line; returns false once the player has quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string rest = words.Length > 1 ? words[1] : "";
            answers = output;
            switch (words[0])
            {
                case "wait": Player.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "show": output.Write(Show()); break;
                case "press": Press(rest, output); break;
                case "type": Type(rest); break;
                case "drag": Drag(rest); break;
                case "back":
                    Player.Key(KeyCode.Escape);
                    Player.Step();
                    break;
                case "pause": Player.SendAll("OnApplicationPause", true); break;
                case "resume": Player.SendAll("OnApplicationPause", false); break;
                case "quit":
                    Player.SendAll("OnApplicationQuit", null);
                    return false;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
            Player.Flush();
            return !Application.quitting;
        }

        /// <summary>The active objects on screen with their texts, toggles, buttons and positions.</summary>
        public static string Show()
        {
            var text = new StringBuilder("scene " + Player.ActiveScene + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "\n");
            foreach (GameObject g in Player.SceneObjects().Where(g => g.activeInHierarchy))
            {
                int depth = 0;
                for (Transform t = g.transform.parent; t != null; t = t.parent) depth++;
                Vector3 p = g.transform.position;
                text.Append(new string(' ', depth * 2)).Append(g.name).AppendFormat(CultureInfo.InvariantCulture, " ({0:F0}, {1:F0})", p.x, p.y);
                foreach (Component c in g.GetComponents<Component>()) text.Append(Describe(c));
                text.Append('\n');
            }
            return text.ToString();
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case TMP_Text t: return " \"" + t.text + "\"";
                case Button _: return " [button]";
                case Toggle t: return " [toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : ", locked") + "]";
                case Image i: return i.enabled ? "" : " (image off)";
                case CanvasGroup g: return " alpha=" + g.alpha.ToString("F2", CultureInfo.InvariantCulture);
                default: return "";
            }
        }

        /// <summary>A type of the game, else of the stand-ins (the screens of plug-ins, such as a survey).</summary>
        static System.Type FindType(string name)
        {
            return new[] { typeof(GameSettings).Assembly, typeof(Player).Assembly }.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name || t.FullName == name) ?? throw new ArgumentException("no type " + name);
        }

        static Component Active(System.Type type)
        {
            return Player.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>())
                .FirstOrDefault(type.IsInstanceOfType);
        }

        static TextWriter answers = Console.Out;

        /// <summary>What a button wired to the public Type.Method does: a static method of the game, else the method on
        /// the active component of that type, else on Type.Instance. Arguments may be quoted; a list is comma-separated;
        /// a callback that is not given prints what it is answered, and a value returned is printed.
        /// Type.field N taps button N of the buttons in that field of the active component.</summary>
        static void Press(string rest, TextWriter output)
        {
            string[] parts = System.Text.RegularExpressions.Regex.Matches(rest, "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            int dot = parts[0].LastIndexOf('.');
            System.Type type = FindType(parts[0].Substring(0, dot));
            string name = parts[0].Substring(dot + 1);
            string[] args = parts.Skip(1).ToArray();
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .Where(m => m.Name == name && m.GetParameters().Length >= args.Length && (!m.IsStatic || type.Assembly == typeof(GameSettings).Assembly))
                .OrderBy(m => m.IsStatic ? 0 : 1).ThenBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null && type.GetField(name)?.GetValue(Active(type)) is Button[] buttons)
            {
                buttons[int.Parse(args[0])].onClick.Invoke();
                return;
            }
            if (method == null) throw new ArgumentException("no method " + parts[0]);
            object target = null;
            if (!method.IsStatic)
            {
                target = Active(type) ?? type.GetProperty("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null)
                    ?? throw new InvalidOperationException("no active " + type.Name);
            }
            object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
                : typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Reporter(p.ParameterType, parts[0])
                : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            object result = null;
            try { result = method.Invoke(target, values); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            if (method.ReturnType != typeof(void)) output.WriteLine(parts[0] + " returned " + result);
        }

        static object Convert(string value, System.Type type)
        {
            if (value == "null") return null;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(string[])) return value.Split(',');
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A callback of the given type that prints what it is called with.</summary>
        static Delegate Reporter(System.Type delegateType, string caller)
        {
            ParameterExpression[] ps = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression body = Expression.Call(typeof(Commands).GetMethod(nameof(Report), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(caller), Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            return Expression.Lambda(delegateType, body, ps).Compile();
        }

        static void Report(string caller, object[] args)
        {
            answers.WriteLine(caller + " answered " + string.Join(", ", args));
        }

        /// <summary>The keyboard: sets the text of the input field held in that field of the active component;
        /// for a toggle, "on" or "off" is the finger flipping it.</summary>
        static void Type(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            int dot = parts[0].LastIndexOf('.');
            System.Type type = FindType(parts[0].Substring(0, dot));
            Component owner = Active(type) ?? throw new InvalidOperationException("no active " + type.Name);
            object field = type.GetField(parts[0].Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            if (field is Toggle toggle) toggle.isOn = parts[1] == "on";
            else field.GetType().GetProperty("text").SetValue(field, parts.Length > 1 ? parts[1] : "");
        }

        /// <summary>One finger down at the first point, moved through the others, lifted at the last, one frame a point.</summary>
        static void Drag(string rest)
        {
            Vector2[] points = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                string[] xy = p.Split(',');
                return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            }).ToArray();
            for (int i = 0; i < points.Length; i++)
            {
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == points.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
                Player.Touch(new Touch { fingerId = 0, position = points[i], phase = phase });
                Player.Step();
            }
        }
    }
}
