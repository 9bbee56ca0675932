using System;
using System.Reflection;
using System.Windows.Forms;

namespace SOLNOTO.BioPlugIn.Example
{
    /// <summary>
    /// Hosts one BioPlugInControl as a page's script would: each argument "Method arg1 arg2 ..." is
    /// one call made on the control by name, about a second apart once the form is shown. Prints
    /// "EventName: Result" for each event that the control raises and "Method: value" for a call
    /// that returns a value, and closes about two seconds after the last call.
    /// </summary>
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form();
            BioPlugInControl control = new BioPlugInControl();
            form.Controls.Add(control);
            Subscribe(control, Console.WriteLine);
            int next = 0;
            Timer timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += delegate
            {
                timer.Stop();
                if (next == args.Length)
                {
                    form.Close();
                    return;
                }
                string line = Call(control, args[next++]);
                if (line != null)
                {
                    Console.WriteLine(line);
                }
                timer.Interval = next == args.Length ? 2000 : 1000;
                timer.Start();
            };
            form.Shown += delegate { timer.Start(); };
            Application.Run(form);
        }

        /// <summary>
        /// Hands "EventName: Result" to print for each event that the control raises.
        /// </summary>
        public static void Subscribe(BioPlugInControl control, Action<string> print)
        {
            foreach (EventInfo e in typeof(BioPlugInControl).GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                string name = e.Name;
                Action<object, PropertyChangeEventArgs> handler = (sender, data) => print(name + ": " + data.Result);
                e.AddEventHandler(control, Delegate.CreateDelegate(e.EventHandlerType, handler.Target, handler.Method));
            }
        }

        /// <summary>
        /// Makes the call "Method arg1 arg2 ..." on the control by name, the arguments converted to
        /// the method's parameter types; returns "Method: value" when it returns a value, else null.
        /// </summary>
        public static string Call(BioPlugInControl control, string call)
        {
            string[] words = call.Split(' ');
            MethodInfo method = Array.Find(typeof(BioPlugInControl).GetMethods(),
                m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1);
            if (method == null)
            {
                return words[0] + ": no such method";
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Convert.ChangeType(words[i + 1], parameters[i].ParameterType);
            }
            object value = method.Invoke(control, values);
            return method.ReturnType == typeof(void) ? null : words[0] + ": " + value;
        }
    }
}
