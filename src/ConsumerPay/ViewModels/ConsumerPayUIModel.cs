/*
 * Tracks which step of the consumer pay flow is on screen and exposes one bool per step for the
 * view to bind. Every Show... entry point goes through Show, which records the screen, clears the
 * check popup and announces every flag, while ShowCheckPopup sets only the popup flag. Each
 * ...Visible getter asks IsShown, so at most one flag is true at a time, and none while the popup
 * is up. Every change re-raises every property, so callers need no particular order of calls.
 */
using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// Which screen of the consumer pay flow is shown. One screen is visible at a time; the
    /// check can be shown over any of them and hidden again.
    /// </summary>
    public class ConsumerPayUIModel : ConsumerPayBase
    {
        /// <summary>
        /// This is the order the screens are declared in, not an order the code enforces: Show
        /// accepts any value at any time, so a step can be skipped or revisited.
        /// </summary>
        public enum ScreenTypes
        {
            InitialCheck,
            TipSelector,
            ShareSelector,
            EmailRequest,
            SelectPaymentMethod,
            SwipeCard,
            RoomCharge,
            SignatureCapture,
            NextPayScreen
        }

        /// <summary>
        /// Starts on the check review, so ReviewVisible is true for a new model before any Show
        /// call.
        /// </summary>
        private ScreenTypes mCurrentVisibleScreen = ScreenTypes.InitialCheck;
        /// <summary>
        /// Kept apart from the current screen so that hiding the popup returns to the same screen
        /// it covered; false until ShowCheckPopup runs.
        /// </summary>
        private bool mCheckPopupVisible;

        public ScreenTypes CurrentVisibleScreen
        {
            get { return mCurrentVisibleScreen; }
        }

        /// <summary>
        /// True while the check is shown over the current screen.
        /// </summary>
        public bool CheckPopupVisible
        {
            get { return mCheckPopupVisible; }
        }

        public bool ReviewVisible
        {
            get { return IsShown(ScreenTypes.InitialCheck); }
            // Setting true shows the review through Show, which also hides the popup; setting
            // false is ignored, so the review goes away only when another screen is shown.
            set
            {
                if (value)
                {
                    Show(ScreenTypes.InitialCheck);
                }
            }
        }

        public bool TipVisible
        {
            get { return IsShown(ScreenTypes.TipSelector); }
        }

        public bool ShareVisible
        {
            get { return IsShown(ScreenTypes.ShareSelector); }
        }

        public bool EmailCaptureVisible
        {
            get { return IsShown(ScreenTypes.EmailRequest); }
        }

        public bool SelectPayVisible
        {
            get { return IsShown(ScreenTypes.SelectPaymentMethod); }
        }

        public bool SwipeVisible
        {
            get { return IsShown(ScreenTypes.SwipeCard); }
        }

        public bool RoomChargeVisible
        {
            get { return IsShown(ScreenTypes.RoomCharge); }
        }

        public bool SigCaptureVisible
        {
            get { return IsShown(ScreenTypes.SignatureCapture); }
        }

        public bool PayNextVisible
        {
            get { return IsShown(ScreenTypes.NextPayScreen); }
        }

        public void SetCheckReviewVisible(object o)
        {
            Show(ScreenTypes.InitialCheck);
        }

        public void ShowTip(object o)
        {
            Show(ScreenTypes.TipSelector);
        }

        public void ShowShare(object o)
        {
            Show(ScreenTypes.ShareSelector);
        }

        public void ShowEmailOrReceipt(object o)
        {
            Show(ScreenTypes.EmailRequest);
        }

        public void ShowPaymentMethod(object o)
        {
            Show(ScreenTypes.SelectPaymentMethod);
        }

        public void ShowSwipe(object o)
        {
            Show(ScreenTypes.SwipeCard);
        }

        public void ShowRoomCharge(object o)
        {
            Show(ScreenTypes.RoomCharge);
        }

        public void ShowSign(object o)
        {
            Show(ScreenTypes.SignatureCapture);
        }

        public void ShowPayNext(object o)
        {
            Show(ScreenTypes.NextPayScreen);
        }

        /// <summary>
        /// Shows the check over the current screen, which stays the current one.
        /// </summary>
        public void ShowCheckPopup(object o)
        {
            mCheckPopupVisible = true;
            RaiseAllChanged();
        }

        /// <summary>
        /// Both conditions must hold. With the current screen TipSelector and the popup up,
        /// TipVisible is false; after Show(TipSelector) clears the popup, it is true again.
        /// </summary>
        private bool IsShown(ScreenTypes screen)
        {
            return !mCheckPopupVisible && mCurrentVisibleScreen == screen;
        }

        /// <summary>
        /// Both fields are set before RaiseAllChanged, so every handler that runs on a notification
        /// reads the final state rather than a half-changed one.
        /// </summary>
        private void Show(ScreenTypes screen)
        {
            mCurrentVisibleScreen = screen;
            mCheckPopupVisible = false;
            RaiseAllChanged();
        }

        /// <summary>
        /// Raises every property because one call can flip any pair of flags: going from
        /// TipSelector to SwipeCard turns TipVisible off and SwipeVisible on, and the popup turns
        /// all of them off at once. A new screen property has to be added here, or its binding
        /// never updates.
        /// </summary>
        private void RaiseAllChanged()
        {
            RaisePropertyChanged("CurrentVisibleScreen");
            RaisePropertyChanged("CheckPopupVisible");
            RaisePropertyChanged("ReviewVisible");
            RaisePropertyChanged("TipVisible");
            RaisePropertyChanged("ShareVisible");
            RaisePropertyChanged("EmailCaptureVisible");
            RaisePropertyChanged("SelectPayVisible");
            RaisePropertyChanged("SwipeVisible");
            RaisePropertyChanged("RoomChargeVisible");
            RaisePropertyChanged("SigCaptureVisible");
            RaisePropertyChanged("PayNextVisible");
        }
    }
}
