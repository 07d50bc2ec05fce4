// Stand-in for Microsoft.Toolkit.Uwp.Notifications, whose net48 dependency no registry serves: the
// toast content objects the program builds, written out as toast XML (toast, visual, binding, text).
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToastBindingGenericChild
    {
        XElement ToXml();
    }

    public sealed class AdaptiveText : IToastBindingGenericChild
    {
        public string Text { get; set; }

        public XElement ToXml()
        {
            return new XElement("text", Text);
        }
    }

    public sealed class ToastBindingGeneric
    {
        public IList<IToastBindingGenericChild> Children { get; } = new List<IToastBindingGenericChild>();
    }

    public sealed class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }
    }

    /// <summary>
    /// Only visual, duration and launch are written here; the toolkit's class also carries actions,
    /// audio, scenario and other settings.
    /// </summary>
    public sealed class ToastContent
    {
        public ToastVisual Visual { get; set; }
        public ToastDuration Duration { get; set; }
        public string Launch { get; set; }

        public string GetContent()
        {
            var binding = new XElement("binding", new XAttribute("template", "ToastGeneric"));
            if (Visual?.BindingGeneric != null)
                foreach (var child in Visual.BindingGeneric.Children)
                    binding.Add(child.ToXml());
            var toast = new XElement("toast", new XElement("visual", binding));
            if (Launch != null)
                toast.SetAttributeValue("launch", Launch);
            if (Duration == ToastDuration.Long)
                toast.SetAttributeValue("duration", "long");
            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }
}
