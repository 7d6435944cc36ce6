// The typed commands: wait, call, set, screen and quit, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; returns false on quit.</summary>
        public static bool Run(string line)
        {
            // Split with a count of 4 yields at most four words, and the fourth keeps the rest of
            // the line with its spaces, so "set Text#0 text hello world" gives words[3] = "hello
            // world".
            var words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and keeps the read loop going.
            if (words.Length == 0) return true;
            try
            {
                // The when guards fix each command's word count: wait takes exactly one argument,
                // call takes at least a target and a member path, and set takes exactly target,
                // member and value. Any other shape falls through to default and is reported as
                // unknown.
                switch (words[0])
                {
                    case "quit": return false;
                    // Seconds are parsed with the invariant culture, so "0.5" reads the same under
                    // any machine locale.
                    case "wait" when words.Length == 2: Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "screen": Screen(); break;
                    case "call" when words.Length >= 3: Call(words); break;
                    case "set" when words.Length == 4: Set(words); break;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (TargetInvocationException e) { Console.WriteLine("error: " + e.InnerException?.Message); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            // Every path except quit returns true, errors included, so a failing command never
            // ends the caller's loop.
            return true;
        }

        /// <summary>
        /// Takes "TypeName" or "TypeName#n" and returns the n-th live component of that type, or
        /// null after printing why. For example, "Text#2" is the third live Text.
        /// </summary>
        static Component Find(string spec)
        {
            var parts = spec.Split('#');
            // Only Component subclasses from the assembly holding Model and from UnityEngine's
            // assembly qualify, so a spec naming a data asset reports an unknown type.
            var type = new[] { typeof(Model).Assembly, typeof(Component).Assembly }.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
            if (type == null) { Console.WriteLine("unknown type: " + parts[0]); return null; }
            // A missing index means 0. A non-numeric one throws FormatException, which Run
            // reports.
            var index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            // The index counts live instances of the type or its subclasses, in Engine.Live's
            // order. An index past the end, or a negative one, gives null and the message below.
            var found = Engine.Live<Component>().Where(type.IsInstanceOfType).ElementAtOrDefault(index);
            if (found == null) Console.WriteLine($"no active {parts[0]}#{index}");
            return found;
        }

        // A member path such as "button.onClick.Invoke" walks fields and properties to the method.
        static object Walk(object target, string[] path)
        {
            // Each step reads a public instance field or property by name. If a step yields null,
            // the next GetType throws and Run reports the error.
            foreach (var name in path)
            {
                var member = target.GetType().GetMember(name, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m is FieldInfo || m is PropertyInfo);
                if (member == null) throw new Exception($"no member {name} on {target.GetType().Name}");
                target = member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
            }
            // An empty path returns the target unchanged. This is how a one-segment path in call
            // reaches a method on the component itself.
            return target;
        }

        /// <summary>
        /// Enums parse by member name. Every other type goes through Convert.ChangeType, so targets
        /// such as int, float, bool and string work, e.g. "3" becomes 3 for an int parameter.
        /// </summary>
        static object Parse(string text, Type type) => type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

        /// <summary>
        /// For "call Button#0 onClick.Invoke", it walks to onClick and then invokes its
        /// parameterless Invoke.
        /// </summary>
        static void Call(string[] words)
        {
            var component = Find(words[1]);
            if (component == null) return;
            var path = words[2].Split('.');
            // Every segment but the last is walked; the last segment names the method.
            var target = Walk(component, path.Take(path.Length - 1).ToArray());
            // At most one argument is passed, the whole rest of the line, so only methods with
            // zero or one parameter can be reached.
            var args = words.Length > 3 ? new[] { words[3] } : new string[0];
            // Overloads are told apart only by name and parameter count; the first match
            // GetMethods returns is used.
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == path[^1] && m.GetParameters().Length == args.Length);
            if (method == null) { Console.WriteLine($"no method {words[2]} on {words[1]}"); return; }
            // Any method with this name is declined and reported, whatever the target type,
            // because the check compares names only.
            if (method.Name == nameof(ModelState.EnableGumroadProduct)) { Console.WriteLine("refused: EnableGumroadProduct stands behind the licence check"); return; }
            method.Invoke(target, method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray());
        }

        /// <summary>
        /// Unlike Call, the member must sit on the component itself, with no path walking. The
        /// value is the rest of the line, so a string field can take several words.
        /// </summary>
        static void Set(string[] words)
        {
            var component = Find(words[1]);
            if (component == null) return;
            var member = component.GetType().GetMember(words[2], BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m is FieldInfo || m is PropertyInfo);
            if (member is FieldInfo f) f.SetValue(component, Parse(words[3], f.FieldType));
            else if (member is PropertyInfo p) p.SetValue(component, Parse(words[3], p.PropertyType));
            else Console.WriteLine($"no member {words[2]} on {words[1]}");
        }

        /// <summary>
        /// Recurses up to the root and joins names with slashes, e.g. "Canvas/UIRoom/btnBack".
        /// </summary>
        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        static void Screen()
        {
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            // ToList snapshots the live components before printing. Each component prints at most
            // one line, from the first branch it matches. Images without any sprite and all other
            // component types print nothing.
            foreach (var c in Engine.Live<Component>().ToList())
            {
                // overrideSprite takes precedence over sprite. A CanvasGroup is printed as shown
                // regardless of its alpha.
                if (c is Text text) Console.WriteLine($"  {Path(c.transform)}: \"{text.text}\"");
                else if (c is Image image && (image.overrideSprite ?? image.sprite) != null) Console.WriteLine($"  {Path(c.transform)}: image {(image.overrideSprite ?? image.sprite).name}");
                else if (c is CanvasGroup) Console.WriteLine($"  {Path(c.transform)}: shown");
                else if (c is Button button) Console.WriteLine($"  {Path(c.transform)}: button{(button.IsInteractable() ? "" : " (disabled)")}");
            }
        }
    }
}
