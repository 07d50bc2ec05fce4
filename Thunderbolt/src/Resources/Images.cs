/*
 * Images the tray icon uses, read from the program's WPF resources.
 */
using System;
using System.Drawing;

namespace Thunderbolt.Resources
{
    public static class Images
    {
        public static Icon Thunderbolt { get; } =
            new Icon(System.Windows.Application.GetResourceStream(new Uri("/Thunderbolt;component/Resources/Thunderbolt.ico", UriKind.Relative)).Stream);
    }
}
