// Stand-in for the window framework (UnityEngine.UI.Windows): the enums the game uses.
namespace UnityEngine.UI.Windows {

    /// <summary>Tags of the layout containers a window's components sit in.</summary>
    public enum LayoutTag {
        None, NONE, Default, DEFAULT, Main, Content, Mobile, Background, LIST,
        Tag0, Tag1, Tag2, Tag3, Tag4, Tag5, Tag6, Tag7, Tag8, Tag9, Tag10, Tag11, Tag12, Tag13, Tag14, Tag15, Tag16,
        Tag17, Tag18, Tag19, Tag20, Tag21,
        OPTION_1, OPTION_2, SAVE_BUTTON, HEADER_BUTTON, INTERTIAL, RematchButton, ReplayButton, ContinueButton, DiscordButton,
    }

    public enum WindowLayoutLayer { NORMAL, BUTTON_1, BUTTON_2, TITLE }

    public enum NavigationSide { None, Up, Down, Left, Right }

    public enum NavigationType { None, Auto }

    public enum ActiveState { Inactive, Active }

    public enum WindowObjectState { Hidden, Shown }

    public enum WindowEventType { OnShowEnd, OnHideBegin, OnHideEnd, OnHideEndLate }

}

namespace UnityEngine.UI.Windows.Audio {

    public enum ClipType { Music, SFX }

}

namespace UnityEngine.UI.Windows.Components {

    public enum ColorState { Normal, Highlighted, Disabled }

    /// <summary>How TextComponent.SetValue prints a number.</summary>
    public enum TextValueFormat { None, Int, SmallNumber, Time, Timer, TimeMSFromSeconds, TimeDHMSFromSeconds, MINUTES_SECONDS }

    public enum FullTextFormat { None }

}
