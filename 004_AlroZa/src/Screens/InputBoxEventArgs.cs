using System;

namespace AlroZa.Screens
{
    /// <summary>
    /// Event data carrying the text entered in an InputBoxScreen.
    /// </summary>
    public class InputBoxEventArgs : EventArgs
    {
        public InputBoxEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
