// The program's start, the host's part: loads the menu scene, runs frames and prints the texts on
// screen; then each line `<GameObject> <method> [arg]` calls that method as a button's OnClick would,
// and `touch` holds the screen for a frame.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Start
    {
        public static void Main()
        {
            // Builders must be registered before LoadScene, which looks the index up among the
            // registered scenes.
            Scenes.Register();
            Engine.LoadScene(0);
            // Frames run until web requests, async work and timed waits have settled, so what
            // Start and the first requests set is shown in the first print.
            Engine.RunUntilIdle();
            PrintScreen();
            string line;
            // Stops at the end of input, or once a script has called Application.Quit.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "touch")
                {
                    // The mouse is held for exactly one frame, so Input.GetMouseButton(0) reads
                    // true only in that frame's calls.
                    Engine.HoldMouse(true);
                    Engine.Frame();
                    Engine.HoldMouse(false);
                }
                else if (words.Length > 1) Press(words[0], words[1], words.Skip(2).FirstOrDefault());
                Engine.RunUntilIdle();
                PrintScreen();
            }
        }

        static void Press(string objectName, string methodName, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            Button button = target?.GetComponent<Button>();
            MethodInfo method = null;
            // Only behaviours on the target itself count. The lambda stores the method it finds as
            // it goes, so method belongs to owner whenever owner is not null. For example, a line
            // `Canvas X` picks the first behaviour on Canvas that has a public method X.
            MonoBehaviour owner = target?.GetComponentsInChildren<MonoBehaviour>().Where(b => b.gameObject == target)
                .FirstOrDefault(b => (method = b.GetType().GetMethod(methodName)) != null);
            // An object with a Button that is not interactable refuses the press, as a greyed
            // button would; one without a Button can always be pressed.
            if (owner == null || (button != null && !button.interactable))
            {
                Console.WriteLine("> nada para pressionar: " + objectName + " " + methodName);
                return;
            }
            // Each parameter gets the one argument converted to its type, so `3` becomes the int
            // 3, and a method with two parameters gets it twice; with no argument every parameter
            // takes its default value.
            object[] args = method.GetParameters().Select(p => arg != null ? Convert.ChangeType(arg, p.ParameterType) : p.DefaultValue).ToArray();
            method.Invoke(owner, args);
        }

        static void PrintScreen()
        {
            Console.WriteLine("=== tela ===");
            // Only active objects whose Text is not empty are printed, in the order the scene
            // holds them.
            foreach (Text text in Engine.Scene.Select(o => o.GetComponent<Text>()).Where(t => t != null && t.text != ""))
                Console.WriteLine("[" + text.name + "] " + text.text);
        }
    }
}
