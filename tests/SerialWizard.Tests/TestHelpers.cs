/*
 * Gives the tests access to fields and methods by name, whatever their visibility. Two helpers
 * depend on a running message loop: PumpUntil runs that loop itself, while DismissingMessageBoxes
 * relies on the modal loop of the box being shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SerialWizard.Tests
{
    /// <summary>
    /// Reaches the program's private parts, runs the message loop, and dismisses message boxes.
    /// </summary>
    static class TestHelpers
    {
        /// <summary>
        /// Covers public and non-public instance members; static members are not found.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Searches only the target's runtime type, so a private field declared in a base class is
        /// not found. A missing field ends in a NullReferenceException, and a wrong T in an
        /// InvalidCastException.
        /// </summary>
        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, ANY).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Walks up the base types with DeclaredOnly, so private methods of a base class are
            // found and the most derived declaration wins. A name overloaded within one type makes
            // GetMethod throw AmbiguousMatchException.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, ANY | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.Invoke(target, args);
                }
            }
            throw new MissingMethodException(method);
        }

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is checked again after the loop, so one that turns true at the
            // deadline still counts.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Runs the action, closing each message box it opens; returns the boxes' titles.
        /// </summary>
        public static List<string> DismissingMessageBoxes(Action action)
        {
            List<string> titles = new List<string>();
            // A Windows Forms timer ticks only while a message loop runs, such as the modal loop
            // of a box being shown. Boxes are therefore closed from inside that loop, and the
            // blocked call returns.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The open forms are copied first, because closing one changes the collection.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        titles.Add(form.Text);
                        form.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposed in finally, so the timer stops even if the action throws.
                timer.Dispose();
            }
            return titles;
        }
    }
}
