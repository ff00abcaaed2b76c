using System;
using System.Windows.Controls;
using System.Windows;

namespace FFT
{
    /// <summary>
    /// Since Func<> can only be compared by reference, sometimes curried versions are used instead of constructing
    /// entirely new delegates.
    /// </summary>
    public class Wrappers
    {
        public Wrappers()
        {}

        /// <summary>
        /// Provides a mechanism through which any void method can be curried, generically, with arguments f will use during
        /// execution.
        /// </summary>
        public void Sandwich<T>(Action<T> pre, T preArg, Action action, Action<T> post, T postArg)
        {
            // Runs strictly in this order. If action throws, post is never called.
            pre(preArg);
            action();
            post(postArg);
        }

        public Action SandwichExcept(Action action)
        {
            // Exceptions from action are shown and swallowed here, so they never reach the
            // application's global handler.
            Action a = () =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(String.Format("Exception message: {0}", ex.Message), "Exception!");
                    }
                };

            return a;
        }

        public Action SandwichExcept<T>(Action<T> action, T arg)
        {
            // arg is captured now and passed on every later call of the returned action.
            Action a = () =>
            {
                try
                {
                    action(arg);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Exception message: {0}", ex.Message), "Exception!");
                }
            };

            return a;
        }
    }
}
