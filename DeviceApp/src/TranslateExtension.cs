/*
 * XAML markup extension that returns the resource string for Key, or the literal "Error" when Key
 * is empty or has no entry.
 */
using System;
using DeviceApp.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp
{
    /// <summary>
    /// Marking Key as the content property lets XAML give the key without naming the property.
    /// </summary>
    [ContentProperty("Key")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Key))
                return "Error";
            return AppResources.ResourceManager.GetString(Key) ?? "Error";
        }
    }
}
