/*
 * Backs the card swipe screen with an instruction text and a command whose can-execute check is
 * DemoPay, so the pretend swipe is offered only in demo mode.
 */
using System.Windows.Input;
using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The card swipe screen. In demo mode a pretend swipe moves on without a card.
    /// </summary>
    public class SwipeCardModel : ConsumerPayBase
    {
        public bool DemoPay { get; set; }

        private string _instructionText;
        public string InstructionText
        {
            get { return _instructionText; }
            set
            {
                _instructionText = value;
                RaisePropertyChanged("InstructionText");
            }
        }

        private ICommand _pretendCardSwipe;
        public ICommand PretendCardSwipe
        {
            get
            {
                // Built on first read and then reused. The can-execute lambda reads DemoPay each
                // time it is checked, so changing DemoPay later takes effect without rebuilding
                // the command.
                if (_pretendCardSwipe == null)
                {
                    _pretendCardSwipe = new RelayCommand<object>(GoToNextPanel, o => DemoPay);
                }
                return _pretendCardSwipe;
            }
        }
    }
}
