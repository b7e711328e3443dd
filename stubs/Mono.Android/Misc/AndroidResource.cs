// Stand-in for the framework's own resources (Android.Resource): ids of the system drawables,
// layouts, strings, ids and attributes that the app names.
namespace Android
{
    public static partial class Resource
    {
        public static partial class Drawable
        {
            public const int IcDialogAlert = 17301543;
            public const int IcMenuShare = 17301586;
            public const int IcMenuSearch = 17301583;
        }

        public static partial class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Empty = 16908292;
            public const int List = 16908298;
            public const int Icon = 16908294;
            public const int Title = 16908310;
        }

        public static partial class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
        }

        public static partial class String
        {
            public const int Ok = 17039370;
            public const int Cancel = 17039360;
            public const int Yes = 17039379;
            public const int No = 17039369;
        }

        public static partial class Attribute
        {
            public const int StatePressed = 16842919;
            public const int StateSelected = 16842913;
            public const int StateFocused = 16842908;
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
            public const int StateActivated = 16843518;
            public const int SelectableItemBackground = 16843534;
            public const int ActionBarSize = 16843499;
        }

        public static partial class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
            public const int Black = 17170444;
        }
    }
}
