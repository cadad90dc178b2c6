// Stand-in for the DevExpress skin libraries, which no registry here serves. It keeps what the
// program gives it and draws nothing: the windows keep their plain Windows Forms look.
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        private static bool _registered;

        public static void Register()
        {
            _registered = true;
        }
    }
}

namespace DevExpress.Utils
{
    public static class AppearanceObject
    {
        public static Font DefaultFont { get; set; }
    }
}

namespace DevExpress.Skins.Info
{
    public class SkinBlobXmlCreator
    {
        private readonly string _skinName;
        private readonly string _skinResourcePrefix;
        private readonly Assembly _skinAssembly;

        public SkinBlobXmlCreator(string skinName, string skinResourcePrefix, Assembly skinAssembly)
        {
            _skinName = skinName;
            _skinResourcePrefix = skinResourcePrefix;
            _skinAssembly = skinAssembly;
        }
    }
}

namespace DevExpress.Skins
{
    public class SkinManager
    {
        private static readonly SkinManager _default = new SkinManager();
        private static bool _formSkinsEnabled;
        private static bool _mdiFormSkinsEnabled;
        private readonly List<Info.SkinBlobXmlCreator> _skins = new List<Info.SkinBlobXmlCreator>();

        public static SkinManager Default
        {
            get { return _default; }
        }

        public void RegisterSkin(Info.SkinBlobXmlCreator creator)
        {
            _skins.Add(creator);
        }

        public static void EnableFormSkins()
        {
            _formSkinsEnabled = true;
        }

        public static void EnableMdiFormSkins()
        {
            _mdiFormSkinsEnabled = true;
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Customization
{
    public static class AsyncAdornerBootStrapper
    {
        private static readonly Dictionary<string, Assembly> _lookAndFeels = new Dictionary<string, Assembly>();

        public static void RegisterLookAndFeel(string skinName, string skinResourcePrefix, Assembly skinAssembly)
        {
            _lookAndFeels[skinName + "|" + skinResourcePrefix] = skinAssembly;
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        private static readonly UserLookAndFeel _default = new UserLookAndFeel();
        private string _skinName;

        public static UserLookAndFeel Default
        {
            get { return _default; }
        }

        public void SetSkinStyle(string skinName)
        {
            // This only stores the name, unlike DevExpress, which applies the skin to every
            // control that uses the default look and feel.
            _skinName = skinName;
        }
    }
}
