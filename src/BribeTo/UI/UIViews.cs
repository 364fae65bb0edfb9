/*
 * Three enums for a UI view's type, display mode and collider, each numbered from 0.
 */
using BribeTo.UI;



namespace BribeTo.UI
{
    public enum UIType
    {
        Normal,
        Fixed,
        PopUp,
        None
    }

    public enum UIMode
    {
        DoNothing,
        HideOther,
        NeedBack,
        NoNeedBack,
    }

    public enum UICollider
    {
        None,
        Normal,
        WithBg
    }

}
