// Own dialog states of UIDialog's show/hide state machine, and what a hidden dialog does.
namespace Ralnerex.UI.Base
{
    public enum DialogState
    {
        None,
        Showing,
        Shown,
        Hiding,
        Hidden
    }

    public enum HideAction
    {
        Disable,
        Destroy
    }
}
