// Stand-in for namespaces of the phone's System.Windows.dll that the pages' using lines name and
// nothing uses. Xaml.targets compiles this file into the app, where an empty namespace counts.
namespace System.Windows.Ink { }

namespace System.Windows.Media.Animation { }
