// Own MVC framework: a seat button that notifies "<notification>@click" with its seat id.
using Frameworks.MVC.UI;

namespace Frameworks.MVC
{
    public class MVCSeatButtonView : ButtonView
    {
        public int seatId;

        protected override void OnClick()
        {
            if (isActiveAndEnabled)
                Notify(NotificationName + "@click", seatId);
        }
    }
}
