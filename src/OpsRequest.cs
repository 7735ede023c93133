/*
 * Abstract base for dialog requests driven by the command loop. It carries the request type,
 * context, language, button flags, template names and data. It also exposes localized button and
 * label text, each read from OpsContext.OpsProcessor.Text with the current LanguageId, mostly
 * through the overridable GetDialogButtonId. Layout widths depend on the mobile platform check and
 * the static handheld flag. Subclasses pass unhandled commands to HandleCommonCommands, which
 * turns Enter into DialogOk and cycles languages; a language change raises PropertyChanged with a
 * null name so every text property is read again.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Elmetor.Ops
{
    using System;
    using System.Collections.Generic;
    using Elmetor.Ops.OpsText;
    using SimphonyUtilities.CPCPlatform;

    /// <summary>
    /// Implements INotifyPropertyChanged for bound text, and IOpsContextProvider through
    /// GetOpsContext.
    /// </summary>
    public abstract class OpsRequest : INotifyPropertyChanged, IOpsContextProvider
    {
        /// <summary>
        /// Requests processed by the CommandEngine can be processed asynchronously. This is helpful for 
        /// Request that may have an large execution.
        /// When a request is asynchronously fired the CommandEngine first creates a copy of itself and then it fires the 
        /// OpsRequest. This by pass the command stack and the request toes run to completion. The reason for this is to avoid
        /// restructuring of most of the current OpsRequest that has already been implemented. 
        ///  
        /// This CommandEngine asynchronous processing by by passes the Processor command loop and eliminates the need for 
        /// Request to fire an internal Timer command as a completion trigger. It also prevents the CommandEngine from being 
        /// swiched underneth the request in the event of a state transition.
        /// 
        /// When a OpsRequest completes a DialogOk, DialogCancel, DialogClose etc the command engine copy gets cleaned up.
        /// 
        /// Give a OpsRequest asynchronous ability overrirde 
        /// 
        /// public override bool AsynchronousRequest { get { return true; } } 
        /// 
        /// </summary>
        public virtual bool AsynchronousRequest
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        ///Requests that has an expedient execution time can be cach-able.
        ///A cach-able request is a request that will not be removed from the CommandEngine stack until 
        ///the Request notifies the processor that it can be removed.
        /// </summary>
        public virtual bool IsCacheable
    {
            get { return true; }
        }

        /// <summary>
        /// Set by subclasses, as OpsMessageRequest does with Error, and written into both auto-test
        /// strings.
        /// </summary>
        public OpsRequestType RequestType { get; set; }

        /// <summary>
        /// Excluded from Json.NET serialization, so a deserialized request has no context, and
        /// every text property throws until OpsContext is assigned again.
        /// </summary>
        [JsonIgnore]
        public OpsContext OpsContext { get; set; }
        /// <summary>
        /// Every localized text property reads this id on each access; in this class only
        /// HandleNextLanguage changes it.
        /// </summary>
        public int LanguageId { get; set; }
        /// <summary>
        /// HandleNextLanguage does nothing unless this is true.
        /// </summary>
        public bool ShowTranslateButton { get; set; }
        public bool ShowSaveButton { get; set; }
        // genric parms that may be overridden by specific implementations (e.g. OpsYesNoRequest)
        public string ResourceName { get; set; }
        public string TemplateName { get; set; }
        public String DataPropertyName { get; set; }

        /// <summary>
        /// Returns the same object as the OpsContext property, for callers that only see
        /// IOpsContextProvider.
        /// </summary>
        public OpsContext GetOpsContext()
        {
            return OpsContext;
        }
        /// <summary>
        /// Only the enum name is returned; ToAutoTestRaisingString is the overridable form.
        /// </summary>
        public String ToAutoTestString()
        {
            return RequestType.ToString();
        }
        /// <summary>
        /// CheckExpirationDate looks here for MagneticStripeCardModuleData and treats any other
        /// value as absent.
        /// </summary>
        public object Data { get; set; }
        public IDictionary<int, String> TimedFireItems { get; set; }

        #region RequestText

        /// <summary>
        /// Each text getter looks its string up again on every read and caches nothing. A new
        /// LanguageId therefore shows as soon as bindings re-read, and all of these getters need
        /// OpsContext to be set.
        /// </summary>
        public string OkText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.OK_TEXT), this.LanguageId); } }
        /// <summary>
        /// Uses the same id as OkText, so both show the same text.
        /// </summary>
        public string TimedFireOkText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.OK_TEXT), this.LanguageId); } }
        public string YesText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.YES_TEXT), this.LanguageId); } }
        public string NoText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.NO_TEXT), this.LanguageId); } }
        public string CancelText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CANCEL_TEXT), this.LanguageId); } }
        //Clear time button for a timeSpanControl
        public string ClearTime { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CLEAR_TIME), this.LanguageId); } }
        //hold button for entertainment
        public string Hold { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.HOLD_TEXT), this.LanguageId); } }

        public string CloseText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CLOSE_TEXT), this.LanguageId); } }
        public string TranslateText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.TRANSLATE_TEXT), this.LanguageId); } }
        public string ErrorTitleText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.ERROR_TITLE_TEXT), this.LanguageId); } }
        public string ExceptionText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.EXCEPTION_TEXT), this.LanguageId); } }

        public string NextLanguageText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SWITCH_LANGUAGE_TEXT), this.LanguageId); } }
        public string ReOrderText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.REORDER), this.LanguageId); } }

        // Soft keyboard key names.
        public string ShortBackspaceText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CLEAR_KEY_SHORT_TITLE), this.LanguageId); } }
        public string LongBackspaceText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CLEAR_KEY_LONG_TITLE), this.LanguageId); } }
        public string ShortClearText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DELETE_KEY_SHORT_TITLE), this.LanguageId); } }
        public string LongClearText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DELETE_KEY_LONG_TITLE), this.LanguageId); } }
        public string SpaceText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SPACE_KEY_TITLE), this.LanguageId); } }

        // Localization
        public string SelectAllText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SELECT_ALL), this.LanguageId); } }
        // Localization
        public string ClearAllText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.CLEAR_ALL), this.LanguageId); } }

        // Column nav buttons
        public string NextText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.NEXT_COLUMN), this.LanguageId); } }
        public string PreviousText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.PREVIOUS_COLUMN), this.LanguageId); } }

        //Scroll view nav buttons
        public string HomeText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.TOP_COLUMN), this.LanguageId); } }
        public string EndText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.END_COLUMN), this.LanguageId); } }
        public string SaveText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.KEYBOARD_SAVEAS_TEXT), this.LanguageId); } }
        /// <summary>
        /// ClearText and ShiftText pass their ids straight to GetString, so a GetDialogButtonId
        /// override does not remap them.
        /// </summary>
        public string ClearText { get { return OpsContext.OpsProcessor.Text.GetString(EDialogIds.CLEAR_KEY_MULTI_LINE_TEXT, this.LanguageId); } }
        public string ShiftText { get { return OpsContext.OpsProcessor.Text.GetString(EDialogIds.KEYBOARD_SHIFT_TEXT, this.LanguageId); } }
    
        public string SendNowText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SEND_NOW_TEXT), this.LanguageId); } }
        public string AutofireChecksText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.AUTOFIRE_CHECKS_TEXT), this.LanguageId); } }
        public string RegularChecksText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.REGULARFIRE_CHECKS_TEXT), this.LanguageId); } }
        public string ShowKeyboard { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SHOW_KEYBOARD_ACTION), this.LanguageId); } }
        public string HeldChecksText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.HOLD_AND_FIRE_CHECKS_TEXT), this.LanguageId); } }

        /// <summary>
        /// Read from the current check session's revenue center parameters rather than from the
        /// text table, so it ignores LanguageId.
        /// </summary>
        public bool HoldVisibility
        {
           get { return OpsContext.OpsProcessor.CheckSession.RvcParm.General.EnableHoldAndFire; }
        }
        public string DeleteText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DELETE_KEY_MULTI_LINE_TEXT), this.LanguageId); } }

        public string AcknowledgeText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.QSR_ORDER_ACKNOWLEDGE), LanguageId); } }
        public string ViewText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.VIEW), LanguageId); } }

        public string SubmitText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SIGNATURE_SUBMIT_SALE), LanguageId); } }

        /// <summary>
        /// Shares the SEND_NOW_TEXT id with SendNowText.
        /// </summary>
        public string SendNowAndCloseText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.SEND_NOW_TEXT), LanguageId); } }
        public string DoNotSendAndCloseText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DO_NOT_SEND_AND_CLOSE), LanguageId); } }

        /// <summary>
        /// The digit labels go through ConvertNumerals instead of the text table, and LanguageId is
        /// not passed to it here.
        /// </summary>
        public string NumeralZeroText { get { return OpsContext.OpsProcessor.ConvertNumerals("0"); } }
        public string NumeralOneText { get { return OpsContext.OpsProcessor.ConvertNumerals("1"); } }
        public string NumeralTwoText { get { return OpsContext.OpsProcessor.ConvertNumerals("2"); } }
        public string NumeralThreeText { get { return OpsContext.OpsProcessor.ConvertNumerals("3"); } }
        public string NumeralFourText { get { return OpsContext.OpsProcessor.ConvertNumerals("4"); } }
        public string NumeralFiveText { get { return OpsContext.OpsProcessor.ConvertNumerals("5"); } }
        public string NumeralSixText { get { return OpsContext.OpsProcessor.ConvertNumerals("6"); } }
        public string NumeralSevenText { get { return OpsContext.OpsProcessor.ConvertNumerals("7"); } }
        public string NumeralEightText { get { return OpsContext.OpsProcessor.ConvertNumerals("8"); } }
        public string NumeralNineText { get { return OpsContext.OpsProcessor.ConvertNumerals("9"); } }

        // Cons Numpad text
        public string NumPadEnterKey { get { return OpsContext.OpsProcessor.Text.GetString(EConsumerPayIds.CONSUMER_PAY_SOFT_ENTER, LanguageId); } }
        /// <summary>
        /// The numpad keys and the time span texts below use their own id enums directly and bypass
        /// GetDialogButtonId.
        /// </summary>
        public string NumPadCancelKey { get { return OpsContext.OpsProcessor.Text.GetString(EConsumerPayIds.KEY_PAD_DIALOG_TITLE, LanguageId); } }


        // Timed order controls
        public string EditTimeSpanText { get { return OpsContext.OpsProcessor.Text.GetString(ETimeSpanControlIds.EditTimeSpanDialog, LanguageId); } }
        public string FromText { get { return OpsContext.OpsProcessor.Text.GetString(ETimeSpanControlIds.FromText, LanguageId); } }
        public string ToText { get { return OpsContext.OpsProcessor.Text.GetString(ETimeSpanControlIds.ToText, LanguageId); } }
        public string FireNowButonText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.FIRE_NOW_BUTTON), LanguageId); } }
        public string TodayText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DATES_TODAY), LanguageId); } }
        public string TomorrowText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DATES_TOMORROW), LanguageId); } }
        public string AsapText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.ASAP), LanguageId); } }
        public string NowText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.DATES_NOW), LanguageId); } }

        // Tenders and Adjustment Types Columns
        public string AddItemText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.ADD_ITEM_TITLE), LanguageId); } }

        // Inquiry and Manual Card Entry Controls
        public string CheckExpirationDate
        {
            get
            {
                // Returns an inline CSS style. Magnetic stripe data whose CheckExpirationDate is
                // false gives display:none. If that flag is true, Data is null or Data is another
                // type, the result is the empty string and no style is added.
                CommandModule.MagneticStripeCardModuleData magneticStripeCardModuleData = this.Data as CommandModule.MagneticStripeCardModuleData;

                if (magneticStripeCardModuleData != null)
                {
                    if (!magneticStripeCardModuleData.CheckExpirationDate)
                    {
                        return "display:none";
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region RequestSizing
        /// <summary>
        /// Identity mapping that subclasses can override to substitute their own ids; most text
        /// properties above route through it.
        /// </summary>
        public virtual OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            return id;
        }

        public double CheckDiaglogWidth
        {
            get
            {
                // The mobile check comes first, so on mobile the width is 450 even when
                // IsHandheldStatic is set. Otherwise handheld gives 272 and anything else 750.
                if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.Mobile)
                {
                    return 450;
                }

                if (OpsProcessor.IsHandheldStatic)
                {
                    return 272;
                }

                return 750;
            }
        }

        public double TableGroupWidth
        {
            get
            {
                // On handheld the table group column gets zero width.
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 0;
                }

                return 80;
            }
        }

        public double CheckNumWidth
        {
            get
            {
                // Both branches return 100, so this width does not change with the handheld flag.
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 100;
                }

                return 100;
            }
        }

        public double CheckOpenWidth
        {
            get
            {
                // The widths below follow one pattern: the smaller value when IsHandheldStatic is
                // set, otherwise the larger one, for example 170 against 210 here.
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 170;
                }

                return 210;
            }
        }

        public double AmountDueWidth
        {
            get
            {
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 110;
                }

                return 120;
            }
        }

        public double EmployeeWidth
        {
            get
            {
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 150;
                }

                return 190;
            }
        }

        public double ScrollAreaWidth
        {
            get
            {
                if (OpsProcessor.IsHandheldStatic)
                {
                    // On handheld the scroll area shrinks to 36.5, against 190 elsewhere.
                    return 36.5;
                }

                return 190;
            }
        }

        public double CheckSummaryWidth
        {
            get
            {
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 215;
                }

                return 301;
            }
        }

        public double CheckDialogOKCancelFontSize
        {
            get
            {
                // Handheld and other workstations both get font size 20.
                if (OpsProcessor.IsHandheldStatic)
                {
                    return 20;
                }

                return 20;
            }
        }

        public double CheckDialogOKCancelWidth
        {
            get
            {
                // Same order as CheckDiaglogWidth: mobile gives 100 even over the handheld 70, and
                // anything else gets 110.
                if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.Mobile)
                {
                    return 100;
                }

                if (OpsProcessor.IsHandheldStatic)
                {
                    return 70;
                }

                return 110;
            }
        }
        #endregion

        /// <summary>
        /// Auto test recording string.
        /// if you are using something like the EnumDescription on your request
        /// make sure you override this to take the 'null'!
        /// </summary>
        /// <returns></returns>
        public virtual string ToAutoTestRaisingString()
        {
            // Only the request type is written; OpsLockUnlockRvcRequest and OpsMessageRequest
            // override this to append their Question.
            return String.Format("Request {0}", this.RequestType);
        }
   
        protected void HandleNextLanguage()
        {
            // Requests that hide the translate button ignore NextLanguage entirely.
            if (this.ShowTranslateButton)
            {
                // Example: with LanguageId 1 and a next language of 2, LanguageId becomes 2 and
                // listeners are notified. If the datastore returns 1 again, as with a single
                // configured language, nothing changes and no event fires.
                int nextLanguageId = OpsContext.DataStore.GetNextLanguage(this.LanguageId);
                if (nextLanguageId != this.LanguageId)
                {
                   this.LanguageId = nextLanguageId;
                    // A null property name means all properties changed, so every bound text
                    // property on this request is read again in the new language.
                    OnPropertyChanged(null);
                }
            }
        }

        protected void HandleCommonCommands(OpsCommand command)
        {
            // This overload logs unknown commands.
            HandleCommonCommands(command, true);
        }
        protected void HandleCommonCommands(OpsCommand command, bool showErrorOnUnknownCommands)
        {
            if(command.Command == OpsCommandType.EnterKey)
            {
                // Enter is re-dispatched as a new DialogOk command through the processor, so it
                // takes the same path as pressing OK.
                OpsContext.OpsProcessor.ProcessCommand(new OpsCommand(OpsCommandType.DialogOk));
            }
            else if (command.Command == OpsCommandType.NextLanguage)
            {
                // Language cycling is handled here for every subclass that forwards its unhandled
                // commands.
                HandleNextLanguage();
            }
            else if (command.Command == OpsCommandType.Timer
                || command.Command == OpsCommandType.LocalActivity
                || command.Command == OpsCommandType.PopupAlphaNumericKeyboard)
            {
            }
            else
            {
                // Timer, LocalActivity and PopupAlphaNumericKeyboard are ignored without logging
                // in the branch above. Any other command lands here and is logged only when the
                // flag is true.
                if (showErrorOnUnknownCommands)
                {
                    OpsLogger.LogAlways(String.Format("Unknown command ' {0} ' ", command.Command.ToString()).ToString());
                }
            }
        }


        #region Notify Property
        /// <summary>
        /// HandleNextLanguage raises this with a null name; bindings subscribe here to re-read
        /// text.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
