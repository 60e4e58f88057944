/*
 * A XAML markup extension that replaces its Text key, which can be given as element content, with
 * TranslationManager's translation, or with an empty string when the key is null.
 */
using System;
using JalneVia.Manager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Controls
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            return TranslationManager.Instance.GetTranslation(Text);
        }
    }
}
