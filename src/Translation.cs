using System.Windows.Forms;

namespace jalriRen
{
    /// <summary>
    /// Texts of the window and the messages in the user's language: a translation file is a JSON
    /// object from each English text to its translation. A text it lacks stays English.
    /// </summary>
    internal class Translation
    {
        private readonly SimpleJson _texts = new SimpleJson();

        public bool Load(string file)
        {
            return _texts.ReadFromFileNoBom(file);
        }

        public string Translate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return _texts.Get(text) ?? text;
        }

        /// <summary>
        /// Translates the text, then puts the arguments in place of %1, %2 and so on.
        /// </summary>
        public string TranslateAndFormatString(string text, params string[] args)
        {
            var result = Translate(text) ?? string.Empty;
            // From the last one down, so %1 does not eat the start of %10.
            for (var i = args.Length; i > 0; i--)
            {
                result = result.Replace("%" + i, args[i - 1]);
            }
            return result;
        }

        public void TranslateForm(Form form)
        {
            form.Text = Translate(form.Text);
            TranslateControls(form.Controls);
        }

        private void TranslateControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                control.Text = Translate(control.Text);
                TranslateControls(control.Controls);
            }
        }
    }
}
