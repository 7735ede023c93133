// The shell's side of Ops for a console: each request Ops opens is printed and answered from the
// next input lines; pages and progress print one line each.
using System;
using System.Collections.Generic;
using System.IO;
using Elmetor.Ops;

namespace Shell
{
    internal sealed class ConsoleApplicationContext : IOpsApplicationContext
    {
        private readonly CommandReader mInput;
        private int mOpenRequests;
        private readonly Stack<IOpsStackableRequest> mStackable = new Stack<IOpsStackableRequest>();
        private bool mMouseEvents = true;
        private OpsRequest mRequest;

        public ConsoleApplicationContext(CommandReader input)
        {
            mInput = input;
        }

        public OpsContext Ops { get; set; }

        public string MapRootPath(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public void ShowError(string message)
        {
            Console.WriteLine("! " + message);
        }

        public void MinimizeApplication()
        {
            Console.WriteLine("* minimize application");
        }

        public void CloseApplication()
        {
            Console.WriteLine("* close application");
            Environment.Exit(0);
        }

        public void UpdateDynamicContent(object control) { }

        public void StartingLongOperation() { }

        /// <summary>
        /// Ops waits here until the request is closed: the request reads the commands that follow.
        /// </summary>
        public void OpenRequest(OpsRequest request)
        {
            Console.WriteLine("? " + request.ToAutoTestRaisingString());
            if (request is OpsEmployeeRequest)
            {
                // As the employee dialog shows: its list shows each employee's number and name (read from the record).
                Console.WriteLine("= EmployeeList: " + Bound(request, "EmployeeList"));
            }
            // As the SIM input dialog does when it shows: it draws its entries, the first one taking the input.
            (request as Elmetor.Ops.SIM.Input.OpsSimInputRequest)?.DisplayChar();
            int depth = ++mOpenRequests;
            OpsRequest outer = mRequest;
            mRequest = request;
            OpsCommand command;
            // A touch that closes the dialog (a button calling CloseCurrentRequest) ends the reading for it.
            while (mOpenRequests >= depth && (command = mInput.Next(() => mOpenRequests >= depth)) != null)
            {
                NameField(request, command);
                Select(request as OpsMultipleSelectionDialogRequest, command);
                Pick(request as OpsTeamMemberRequest, command);
                Pick(request as Elmetor.Ops.OpsRequests.OpsEnhancedNluSearchRequest, command);
                (Ops ?? request.OpsContext).ProcessCommand(command);
            }
            if (mOpenRequests >= depth)
            {
                mOpenRequests = depth - 1;
            }
            mRequest = outer;
            Bind(request as OpsCustomRequest);
        }

        /// <summary>
        /// What a dialog's keyboard button does ("PopupAlphaNumericKeyboard 0 @FirstName"): it names
        /// the field it opens the keyboard for in the request's Sender.
        /// </summary>
        private static void NameField(OpsRequest request, OpsCommand command)
        {
            string field = command.Sender as string;
            if (string.IsNullOrEmpty(field)
                || (command.Command != OpsCommandType.PopupAlphaNumericKeyboard && command.Command != OpsCommandType.PopupNumericKeyboard))
            {
                return;
            }
            var sender = request.GetType().GetField("Sender");
            if (sender != null && sender.FieldType == typeof(string))
            {
                sender.SetValue(request, field);
            }
        }

        /// <summary>
        /// What a multiple selection dialog's list does: the rows picked, by index, go with its OK ("DialogOk 0 0,1").
        /// </summary>
        private static void Select(OpsMultipleSelectionDialogRequest request, OpsCommand command)
        {
            if (request != null && command.Command == OpsCommandType.DialogOk && command.Text != null)
            {
                request.SelectedIndices = command.Text;
            }
        }

        /// <summary>
        /// What the employee list of a team member dialog does ("DialogOk 0 1"): each row picked, by index, is selected as
        /// an entry of the list and added to the team members before the OK.
        /// </summary>
        private static void Pick(OpsTeamMemberRequest request, OpsCommand command)
        {
            if (request == null)
            {
                return;
            }
            var picked = new List<EmployeeInfo>();
            foreach (int index in PickedRows(command, request.EmployeeList.Count))
            {
                picked.Add(request.EmployeeList[index]);
            }
            foreach (EmployeeInfo employee in picked)
            {
                request.SelectedEmployee = new EmployeeSelectionRequestEntry(employee);
                request.AddSelectedEmployeeToTeamMememberList();
            }
        }

        /// <summary>
        /// What the list of the enhanced NLU search does ("DialogOk 0 0,1"): the rows picked, by index, are its selected
        /// entries before the OK.
        /// </summary>
        private static void Pick(Elmetor.Ops.OpsRequests.OpsEnhancedNluSearchRequest request, OpsCommand command)
        {
            if (request == null)
            {
                return;
            }
            foreach (int index in PickedRows(command, request.Entries.Count))
            {
                request.SelectedEntries[index] = request.Entries[index];
            }
        }

        /// <summary>The rows of a list of that many rows an OK picks ("DialogOk 0 0,1"), by index; none for another command.</summary>
        private static List<int> PickedRows(OpsCommand command, int count)
        {
            var rows = new List<int>();
            if (command.Command == OpsCommandType.DialogOk && command.Text != null)
            {
                foreach (string row in command.Text.Split(','))
                {
                    int index;
                    if (int.TryParse(row, out index) && index >= 0 && index < count)
                    {
                        rows.Add(index);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// What a dialog's text box bound to "Data.X" does: the text entered is written to the
        /// property X of the request's data when the dialog closes with OK.
        /// </summary>
        private static void Bind(OpsCustomRequest request)
        {
            if (request == null || !request.Success || request.Data == null || string.IsNullOrEmpty(request.Result)
                || request.DataPropertyName == null || !request.DataPropertyName.StartsWith("Data."))
            {
                return;
            }
            var property = request.Data.GetType().GetProperty(request.DataPropertyName.Substring(5));
            if (property == null || !property.CanWrite)
            {
                return;
            }
            // As a binding converts the text: to a plain value type, else through the type's text constructor.
            object value = property.PropertyType == typeof(string)
                ? request.Result
                : typeof(IConvertible).IsAssignableFrom(property.PropertyType)
                    ? Convert.ChangeType(request.Result, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture)
                    : Activator.CreateInstance(property.PropertyType, request.Result);
            property.SetValue(request.Data, value, null);
        }

        public void CloseCurrentRequest()
        {
            if (mOpenRequests > 0)
            {
                mOpenRequests--;
            }
        }

        public void StartAsyncRequest(OpsRequest request)
        {
            Console.WriteLine("? " + request.ToAutoTestRaisingString());
        }

        public void EndAsyncRequest() { }

        public bool ProcessNonCloseableRequest()
        {
            return false;
        }

        public object DisplayPage(int pageNum, string nextPanel)
        {
            return DisplayPage(pageNum, nextPanel, false);
        }

        public object DisplayPage(int pageNum, string nextPanel, bool alwaysDisplayNextPagePanel)
        {
            // A page shown takes the place of the popup page over the page before it.
            mPopup = null;
            mPage = string.Format("= page {0} {1}", pageNum, nextPanel);
            ShowPage(mPage);
            return pageNum;
        }

        /// <summary>The line of the page shown and of the popup page over it (null when none is up).</summary>
        private string mPage, mPopup;

        /// <summary>Set by SetNoTranslationMode: the pages show their texts untranslated.</summary>
        private bool mNoTranslation;

        /// <summary>
        /// A page shown prints as one line, marked "(no translation)" while the translation is off.
        /// </summary>
        private void ShowPage(string line)
        {
            Console.WriteLine(mNoTranslation ? line + " (no translation)" : line);
        }

        /// <summary>
        /// The page on top (a stacked page, else the popup page, else the page) is drawn again: it prints again.
        /// </summary>
        public void ReloadPageContent()
        {
            if (mStackable.Count > 0)
            {
                Show(mStackable.Peek());
            }
            else if ((mPopup ?? mPage) != null)
            {
                ShowPage(mPopup ?? mPage);
            }
        }

        public void DisplayPageData(object pageData)
        {
            Console.WriteLine("= page data {0}", pageData);
        }

        public void DisplayErrorPage(string message, Exception ex)
        {
            Console.WriteLine("! {0} {1}", message, ex);
        }

        public object DisplayPopupPage(int pageNum, bool forEdit)
        {
            mPopup = string.Format("= popup page {0}", pageNum);
            ShowPage(mPopup);
            return pageNum;
        }

        public void HidePopupPage()
        {
            mPopup = null;
        }

        public object CreatePageContainer(string name, bool canBeDestroyed)
        {
            return name;
        }

        public void DisplayPageContainer(string name)
        {
            Console.WriteLine("= container " + name);
        }

        public object DisplayDefaultPage()
        {
            return DisplayDefaultPage(null, null);
        }

        public object DisplayDefaultPage(string pageName, string message)
        {
            mPopup = null;
            mPage = string.Format("= default page {0} {1}", pageName, message);
            ShowPage(mPage);
            return pageName;
        }

        public void SetEngagePage(object container, string name)
        {
            Console.WriteLine("= engage page " + name);
        }

        public bool PushStackableRequest(IOpsStackableRequest request)
        {
            if (mStackable.Count > 0)
            {
                mStackable.Peek().Deactivated();
            }
            mStackable.Push(request);
            Show(request);
            request.Activated();
            return true;
        }

        /// <summary>
        /// The host's page bound to a stacked request: its template name and title print as one line,
        /// and each property the request reports changed (a refresh) prints as one line more, with its
        /// lines joined by " | ".
        /// </summary>
        private void Show(IOpsStackableRequest request)
        {
            var template = request as IOpsSystemTemplateContentProvider;
            string name = template != null ? template.SystemTemplate : request.GetType().Name;
            ShowPage(string.Format("= stacked {0}: {1}", name, Bound(request, "Title")));
            var notify = request as System.ComponentModel.INotifyPropertyChanged;
            if (notify != null && mShown.Add(request))
            {
                notify.PropertyChanged += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.PropertyName))
                    {
                        Console.WriteLine("= {0}.{1}: {2}", name, e.PropertyName, Bound(request, e.PropertyName));
                    }
                };
            }
        }

        private readonly HashSet<object> mShown = new HashSet<object>();

        private static string Bound(object source, string propertyName)
        {
            var property = source.GetType().GetProperty(propertyName);
            object value = property == null ? null : property.GetValue(source, null);
            var items = value as System.Collections.IEnumerable;
            if (items != null && !(value is string))
            {
                // A list shows its items.
                var texts = new List<string>();
                foreach (object item in items)
                {
                    texts.Add(Shown(item));
                }
                return string.Join(" | ", texts);
            }
            return value == null ? string.Empty : string.Join(" | ", value.ToString().Replace("\r", "").TrimEnd().Split('\n'));
        }

        /// <summary>
        /// What a row of a list shows: its text, else (a record with no text of its own) its name, as the lists of records
        /// show them ("Kitchen", "Fries"), else its text columns, as a grid shows them (the dashboard's sessions).
        /// </summary>
        private static string Shown(object item)
        {
            string text = Convert.ToString(item);
            if (item == null || text != item.GetType().ToString())
            {
                return text;
            }
            var name = item.GetType().GetProperty("Name");
            if (name != null)
            {
                return Convert.ToString(name.GetValue(item, null));
            }
            var columns = new List<string>();
            foreach (var column in item.GetType().GetProperties())
            {
                string value = column.PropertyType == typeof(string) && column.GetIndexParameters().Length == 0 ? (string)column.GetValue(item, null) : null;
                if (!string.IsNullOrEmpty(value))
                {
                    columns.Add(column.Name + " " + value);
                }
            }
            return columns.Count == 0 ? text : string.Join(", ", columns);
        }

        /// <summary>A command's result as the shell prints it: OK, else the error's id.</summary>
        internal static string Printed(CommandResult result)
        {
            return result.IsSuccess ? "OK" : result.Id.ToString();
        }

        /// <summary>
        /// A touch on the dialog open, else on the stacked page shown (one whose view binds to the request's view
        /// models, as the guest profile pages): the element bound to the path ("SearchViewModel.Criteria.Phone.Entry")
        /// is given the text typed (converted as a binding converts it, for a check box or a list's
        /// selected row: "@OutOfMenuItem True", "@SelectedMenuItemIndex 1"), and its changed-command
        /// runs as the text box runs it; an element bound to a command (a button) runs the command on
        /// the element holding it, or on the row of a list named after it; an element that only shows (a
        /// list, "@MenuItemList.FilteredList", or a text touched with no text and no changed-command)
        /// prints what it shows. False when the page has no such element or the command may not run now.
        /// </summary>
        public bool Touch(string path, string text)
        {
            // With no dialog or page open, the line touches the main screens, which show what Ops' context holds
            // ("@TableManagement.WaitListSelectedKey 1": the wait list entry touched on the table screen).
            object target = (object)mRequest ?? (mStackable.Count > 0 ? mStackable.Peek() : Ops);
            if (target == null)
            {
                return false;
            }
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length - 1 && target != null; i++)
            {
                var step = PropertyOf(target, names[i]);
                target = step == null ? null : step.GetValue(target, null);
            }
            string[] keyed = names[names.Length - 1].TrimEnd(']').Split('[');
            var keyedList = keyed.Length == 2 && target != null && text != null ? PropertyOf(target, keyed[0]) : null;
            if (keyedList != null)
            {
                // A field bound to an entry of a keyed list, as a binding path names it ("@ReportMetaData[EmplID] 1": the
                // employee picked on the report page), is given the text typed.
                object entries = keyedList.GetValue(target, null);
                var entry = entries == null ? null : entries.GetType().GetProperty("Item", new[] { typeof(string) });
                if (entry == null || !entry.CanWrite)
                {
                    return false;
                }
                entry.SetValue(entries, text, new object[] { keyed[1] });
                return true;
            }
            var property = target == null ? null : PropertyOf(target, names[names.Length - 1]);
            var clicked = property != null || target == null || text != null ? null : target.GetType().GetMethod(names[names.Length - 1], Type.EmptyTypes);
            if (clicked != null)
            {
                // A button whose click the view hands to a method of the page ("@AddClicked"): the method runs, and what
                // it gives back prints (a command's result as the shell prints it).
                object result = clicked.Invoke(target, null);
                Console.WriteLine("= {0}: {1}", path, result is CommandResult ? Printed((CommandResult)result) : result);
                return true;
            }
            if (property == null)
            {
                return false;
            }
            var button = property.GetValue(target, null) as System.Windows.Input.ICommand;
            if (button != null)
            {
                // A button in a row of a list runs its command on the row it sits in; a row of a list shown
                // beside it is named with the list and the row's index ("@Results.NewOrderCommand Customers 0").
                object row = text == null ? target : Row(target, text);
                if (row == null || !button.CanExecute(row))
                {
                    return false;
                }
                button.Execute(row);
                return true;
            }
            var list = property.GetValue(target, null) as System.Collections.IList;
            if (list != null && text != null)
            {
                return Tick(list, text);
            }
            var changed = target.GetType().GetProperty(names[names.Length - 1] + "ChangedCommand");
            if (!property.CanWrite || (text == null && changed == null))
            {
                // A touch on an element that only shows (a list or a text on the page) brings what it shows up: it prints.
                if (text != null)
                {
                    return false;
                }
                Console.WriteLine("= {0}: {1}", path, Bound(target, names[names.Length - 1]));
                return true;
            }
            // As a binding converts the text: a check box or the selected row of a list takes a plain value.
            object value = null;
            try
            {
                value = property.PropertyType == typeof(string)
                    ? text ?? string.Empty
                    : typeof(IConvertible).IsAssignableFrom(property.PropertyType) && text != null
                        ? Convert.ChangeType(text, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture)
                        : null;
            }
            catch (FormatException)
            {
            }
            if (value == null && property.PropertyType.IsInstanceOfType(Row(target, text)))
            {
                // The selected item of a list of objects takes a row of the list shown beside it, named with the
                // row's index ("@SelectedEmployee EmployeeList 0").
                value = Row(target, text);
            }
            if (value == null)
            {
                return false;
            }
            property.SetValue(target, value, null);
            var changedCommand = changed == null ? null : changed.GetValue(target, null) as System.Windows.Input.ICommand;
            if (changedCommand != null && changedCommand.CanExecute(null))
            {
                changedCommand.Execute(null);
            }
            return true;
        }

        /// <summary>The property of that name the screen binds to: a public one, else one Ops shows its host.</summary>
        private static System.Reflection.PropertyInfo PropertyOf(object target, string name)
        {
            return target.GetType().GetProperty(name)
                ?? target.GetType().GetProperty(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        }

        /// <summary>
        /// What a list whose rows carry a check box does ("@CashManagementInfo.TillList 0,1"): the rows given, by index,
        /// are ticked (their IsSelected set) and the others unticked. False when a row is not in the list.
        /// </summary>
        private static bool Tick(System.Collections.IList list, string rows)
        {
            var ticked = new HashSet<int>();
            foreach (string row in rows.Split(','))
            {
                int index;
                if (!int.TryParse(row, out index) || index < 0 || index >= list.Count)
                {
                    return false;
                }
                ticked.Add(index);
            }
            for (int i = 0; i < list.Count; i++)
            {
                var box = list[i] == null ? null : list[i].GetType().GetProperty("IsSelected");
                if (box == null || !box.CanWrite)
                {
                    return false;
                }
                box.SetValue(list[i], ticked.Contains(i), null);
            }
            return true;
        }

        /// <summary>
        /// The row of a list on the element named with the list and the row's index ("EmployeeList 0"); null when
        /// there is no such row.
        /// </summary>
        private static object Row(object target, string text)
        {
            string[] row = text == null ? new string[0] : text.Split(' ');
            int rowIndex;
            if (row.Length != 2 || !int.TryParse(row[1], out rowIndex))
            {
                return null;
            }
            var listProperty = target.GetType().GetProperty(row[0]);
            var list = listProperty == null ? null : listProperty.GetValue(target, null) as System.Collections.IList;
            return list != null && rowIndex >= 0 && rowIndex < list.Count ? list[rowIndex] : null;
        }

        public void PopCurrentStackableRequest()
        {
            if (mStackable.Count > 0)
            {
                mStackable.Pop().Deactivated();
                if (mStackable.Count > 0)
                {
                    mStackable.Peek().Reactivated();
                }
            }
        }

        public object StartProgress(string title, string message, int span)
        {
            Console.WriteLine("~ {0}: {1}", title, message);
            return title;
        }

        public object StartProgress(string title, string message, int span, double messageSize)
        {
            return StartProgress(title, message, span);
        }

        public void UpdateProgress(string message, int current)
        {
            Console.WriteLine("~ {0} {1}", message, current);
        }

        public void UpdateProgress(string message)
        {
            Console.WriteLine("~ " + message);
        }

        public void EndProgress() { }

        public void StartMessageDialog(string title, string message)
        {
            Console.WriteLine("~ {0}: {1}", title, message);
        }

        public void EndMessageDialog() { }

        public void UpdateProgress(object id, string message, int current)
        {
            UpdateProgress(message, current);
        }

        public void UpdateProgress(object id, string message)
        {
            UpdateProgress(message);
        }

        public void EndProgress(object id) { }

        public object StartMessageDialogExt(string title, string message)
        {
            StartMessageDialog(title, message);
            return title;
        }

        public void EndMessageDialog(object dialogId) { }

        public void UpdateStartupProgress(string text)
        {
            Console.WriteLine("~ " + text);
        }

        public void SetTimerFrequency(int ms) { }

        public void Beep() { }

        public void ErrorBeep() { }

        public void SetNoTranslationMode(bool doNotTranslate)
        {
            mNoTranslation = doNotTranslate;
        }

        public void Refresh() { }

        public object InvokeOnCommandThread(CommandThreadDelegate del, object[] data)
        {
            return del(data);
        }

        public object GetContainer()
        {
            return null;
        }

        public void ClearCaches(IList<string> results) { }

        public int GetWindowHeight()
        {
            return 768;
        }

        public int GetWindowWidth()
        {
            return 1024;
        }

        public Dictionary<string, object> GetContent()
        {
            return new Dictionary<string, object>();
        }

        public void SetEnableMouseEventValue(bool value)
        {
            mMouseEvents = value;
        }

        public bool GetEnableMouseEventValue()
        {
            return mMouseEvents;
        }

        public DisplayType GetDisplayType()
        {
            return default(DisplayType);
        }

        public void CreateUIServiceLogEntry(object logEntry)
        {
            Console.WriteLine("# " + logEntry);
        }

        public void ClearUIServiceLog() { }

        public string GetUIServiceLogStats()
        {
            return string.Empty;
        }
    }
}
