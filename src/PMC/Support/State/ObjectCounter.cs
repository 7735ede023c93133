/*
 * Walks an object graph by reflection from a root, counting each distinct object once. The result
 * is kept as a tree of ObjectCounterNode items, a count per type name or a count per field path,
 * as chosen at construction. Each new object is marked found and tallied, then, unless its type is
 * in the stop set, followed into its elements if enumerable, or else its class- and
 * interface-typed fields. The found set, totals and maps live on the instance and Count never
 * resets them, so a second Count skips objects already counted. Walking stops at MaxDepth or past
 * the object limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using System.Text;


namespace Elmetor.Ops.PMC.Support.State
{
    /// <summary>
    /// One node in an ObjectTree
    /// </summary>
    public class ObjectCounterNode
    {
        //--------------------------------------------------------------
        public ObjectCounterNode Parent;

        /// <summary>
        /// Count replaces this with null once a node ends up with no children, so readers must
        /// check for null.
        /// </summary>
        public ObjectCounterNodeList Nodes = new ObjectCounterNodeList();

        public string Name;
        public Type Type;
        /// <summary>
        /// Number of objects found beneath this node, not counting the node itself; a leaf holds 0.
        /// </summary>
        public int CountUnderneath;
        public bool IsReferenced;

        //--------------------------------------------------------------
        public ObjectCounterNode(ObjectCounterNode parent)
        {
            Parent = parent;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// Returns the node's count, name and type as text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Type must be set; the root node made by ObjectCounter has none, and the code here
            // never prints it. E.g. a List<int> field named m_items with 3 objects beneath prints
            // "#3 m_items:List`1", and "<- " is prefixed when IsReferenced is set.
            return String.Format("{0}#{1} {2}:{3}", IsReferenced ? "<- " : "", CountUnderneath, Name, Type.Name);
        }



    }

    /// <summary>
    /// A list of ObjectCounterNodes to be used as children of an ObjectCounterNode
    /// </summary>
    public class ObjectCounterNodeList : List<ObjectCounterNode>
    {
        //--------------------------------------------------------------
        /// <summary>
        /// Adds a node to the list
        /// </summary>
        /// <param name="node">A node to be added to the list</param>
        public void AddNode(ObjectCounterNode node)
        {
            // Every node Count builds passes these checks as long as its name is not null. The
            // root node, which has no parent or type, is never added through here, and plain
            // List.Add bypasses the checks.
            if ((node.Parent == null) || (node.Name == null) || (node.Type == null))
            {
                throw new Exception("invalid node");
            }

            Add(node);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// Returns the number of items in the list
        /// </summary>
        /// <returns>
        /// Returns the number of items in the list
        /// </returns>
        public override string ToString()
        {
            return this.Count.ToString();
        }

    }

    //--------------------------------------------------------------
    // This delegate is called periodically to update progress
    //--------------------------------------------------------------
    public delegate void ObjectCounterCallback(object dialogId, int objectCount, int depth, List<string> fullName);

    //--------------------------------------------------------------
    /// <summary>
    /// DataModes for ObjectCounter
    /// </summary>
    public enum ObjectCounterDataMode
    {
        None,       // no data for efficiency
        TreeView,   // tree structure where each level can be expanded
        ByTypeCount, // dictionary with key as type and value as count
        ByFieldPath, // dictionary with key as field path and value as count
    }

    //--------------------------------------------------------------
    // ObjectCounter examines an object tree starting from an object
    // and will count the total number of unique object instances (by reference)
    // showing the results as a flat count or as a tree of counts
    //--------------------------------------------------------------
    public class ObjectCounter
    {

        //--------------------------------------------------------------
        private class FauxUniqueSet<T> : Dictionary<T,byte>
        {
            /// <summary>
            /// A dictionary used as a set, where only the keys matter. Keys are compared with the
            /// default equality comparer, i.e. each object's Equals and GetHashCode, which means
            /// reference identity only for types that don't override them. So equal boxed values,
            /// such as two elements holding 5, count as one object. A null key throws
            /// ArgumentNullException.
            /// </summary>
            internal bool Contains(T item)
            {
                return ContainsKey(item);
            }

            /// <summary>
            /// Returns false on a duplicate instead of throwing, and true when the item was new.
            /// </summary>
            internal new bool Add(T item)
            {
                if(!Contains(item))
                {
                    base.Add(item, 0);
                    return true;
                }
                return false;
            } 
        }

        //--------------------------------------------------------------
        // VARIABLES
        //--------------------------------------------------------------
        public ObjectCounterCallback Updater;
        //---------------------------
        public int DisplayDepth = -1;     // Used when printing the output
        /// <summary>
        /// Compared before the depth is raised, so with 100 the walk reaches depth 101: an object
        /// whose parent sits at depth 100 is still entered, but its children are refused.
        /// </summary>
        public int MaxDepth = 100;        // While walking the structure

        /// <summary>
        /// Updater fires each time the running total is a multiple of this value; 0 or less turns
        /// progress reports off.
        /// </summary>
        public int _UpdateFrequency = 10000;
        //---------------------------
        FauxUniqueSet<Type> _TypesToStopAt = new FauxUniqueSet<Type>()
        { 
            typeof(string),
            typeof(ObjectCounter),  // avoid recursing back on itself
            typeof(ObjectCounterNode),
            typeof(ObjectCounterNodeList),
        };
        /// <summary>
        /// Every object already counted, plus the counter itself from the constructor, so the
        /// counter is never counted.
        /// </summary>
        FauxUniqueSet<Object> _FoundObjects = new FauxUniqueSet<Object>();
        /// <summary>
        /// Objects here are neither counted nor walked into, so anything reachable only through
        /// them is missed as well.
        /// </summary>
        FauxUniqueSet<object> _ObjectsToIgnore = new FauxUniqueSet<object>();

        /// <summary>
        /// Top of the tree in TreeView mode; its children are the objects passed to Count.
        /// </summary>
        public ObjectCounterNode RootNode;

        /// <summary>
        /// Depth of the object being processed: 0 between calls, 1 for the object passed to Count.
        /// </summary>
        private int _Depth;

        /// <summary>
        /// Names from the top-level object down to the deepest object reached so far, kept in
        /// TreeView mode only.
        /// </summary>
        List<string> _MaxFieldDepth = new List<string>();
        /// <summary>
        /// A new object replaces _MaxFieldDepth only when it is strictly deeper, so the first path
        /// to reach a given depth wins.
        /// </summary>
        private int _MaxDepthEncountered;

        /// <summary>
        /// Stack of names from the top-level object to the current one, pushed on entry and popped
        /// on exit of each counted object.
        /// </summary>
        List<string> _CurrentFieldPath = new List<string>();
        /// <summary>
        /// Per-type and per-path tallies, each filled only in its own mode; an object adds to them
        /// once, when first found.
        /// </summary>
        Dictionary<string, int> _FoundByTypeMap = new Dictionary<string, int>();
        Dictionary<string, int> _FoundByPathMap = new Dictionary<string, int>();


        /// <summary>
        /// Shared indent for tree text; every append of _IndentTab is undone by a matching remove
        /// after the recursive call.
        /// </summary>
        StringBuilder _IndentText = new StringBuilder();
        string _IndentTab = "   ";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataMode"></param>
        /// <param name="maxObjects"></param>
        public ObjectCounter(ObjectCounterDataMode dataMode, int maxObjects)
        {
            DataMode = dataMode;
            // A value below 0 means no limit; AtMaxCount applies it.
            _MaxObjects = maxObjects;

            if (DataMode == ObjectCounterDataMode.TreeView)
            {
                // Only TreeView mode gets a root node; in other modes RootNode stays null and that
                // null parent is passed through the walk without being used.
                this.RootNode = new ObjectCounterNode(null);
                RootNode.Name = "root";
                this.RootNode.Nodes = new ObjectCounterNodeList();
            }

            // Store the only the "ObjectCounter" object as found - i.e. none of the other class's namesake members should
            //  be added to the AllObjects list nor be counted.
            _FoundObjects.Clear();
            _FoundObjects.Add(this);
        }

        /// <summary>
        /// When counting objects, uses reference equality to determine uniqueness, and to
        /// avoid double counting items that are references again.
        /// <para>
        /// In Simphony this is a problem because we often use weak ref dictionaries
        /// to track stuff, and JET's reference counting can grind to a halt.
        /// </para>
        /// <para>
        /// Clear the list, and then run the count.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------
        public void ClearObjectsToIgnore()
        {
            _ObjectsToIgnore.Clear();
        }

        //--------------------------------------------------------------
        /// <summary>
        /// Add an object to the list of objects to ignore.
        /// </summary>
        /// <param name="obj"></param>
        public void AddObjectToIgnore(object obj)
        {
            // obj must not be null, since the set is a dictionary keyed by it.
            _ObjectsToIgnore.Add(obj);
        }

        //--------------------------------------------------------------
        public int CountStatic()
        {
            return 0;
        }

        private void ProcessStaticAssembly(Assembly asm)
        {
        }

        //--------------------------------------------------------------
        /// <summary>
        /// This is the main entry point for counting an object tree. 
        /// This method just initializes the depth and then calls the
        /// main recursive method.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Count(object dialogId, object obj, string name)
        {
            _Depth = 0;

            // dialogId plays no part in the walk; it is only handed back to Updater.
            return Count(dialogId, obj, name, RootNode);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// This is the recursive main processing
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        private int Count(object dialogId, object obj, string name, ObjectCounterNode parentNode)
        {
            // Returns before _Depth++, so no decrement is owed. A refused object contributes 0 and
            // is not marked found, so it can still be counted if met again at a shallower depth.
            if (AtMaxCount("Count") || (_Depth > MaxDepth))
            {
                return 0;
            }
            _Depth++;

            //--------------
            int thisNumber = 0;

            // Null, ignored and already-found objects give 0 and add no node, so a shared object
            // appears in the tree only under the first path that reached it.
            if ((obj != null) && (!_ObjectsToIgnore.Contains(obj)) && (!_FoundObjects.Contains(obj)))
            {
                _FoundObjects.Add(obj);
                _TotalObjects++;
                thisNumber = 1;

                _CurrentFieldPath.Add(name);
                Type objType = obj.GetType();

                if (this.DataMode == ObjectCounterDataMode.ByTypeCount)
                {
                    if (!_FoundByTypeMap.ContainsKey(objType.FullName))
                    {
                        _FoundByTypeMap[objType.FullName] = 0;
                    }
                    // Keyed by FullName, so e.g. List<int> and List<string> are separate keys.
                    _FoundByTypeMap[objType.FullName]++;
                }

                ObjectCounterNode currentNode = null;
                if(DataMode == ObjectCounterDataMode.TreeView)
                {
                    // The node is created before its children are walked so they can attach to it;
                    // it joins its parent only after the subtree is done.
                    currentNode = new ObjectCounterNode(parentNode);
                    currentNode.Name = name;
                    currentNode.Type = objType;
                    var nodes = currentNode.Nodes;

                    // The loop below stops at the root, whose Parent is null, so the root's name
                    // is left out of the recorded path.
                    if (_Depth > _MaxDepthEncountered)
                    {
                        _MaxDepthEncountered = _Depth;

                        ObjectCounterNode ptr = currentNode;
                        _MaxFieldDepth.Clear();
                        while (ptr.Parent != null)
                        {
                            _MaxFieldDepth.Insert(0, ptr.Name);
                            ptr = ptr.Parent;
                        }
                        
                    }
                }

                if (DataMode == ObjectCounterDataMode.ByFieldPath)
                {
                    StringBuilder FieldPath = new StringBuilder();
                    // Starts at 1, skipping the top-level object's own name, and element names
                    // such as "[7]" become "[]". E.g. the path top, m_items, [7], m_name gives the
                    // key "m_items.[].m_name", and the top-level object itself falls under the
                    // empty key.
                    for (int i = 1; i < _CurrentFieldPath.Count; i++)
                    {
                        if (FieldPath.Length > 0)
                        {
                            FieldPath.Append('.');
                        }

                        // arrays can have internal stuff
                        string entry = _CurrentFieldPath[i];

                        int lefti = entry.IndexOf('[');
                        if (lefti >= 0)
                        {
                            int righti = entry.IndexOf(']');
                            if (righti > lefti)
                            {
                                entry = entry.Substring(0, (lefti + 1)) + entry.Substring(righti, entry.Length - righti);
                            }
                        }
                        FieldPath.Append(entry);
                    }

                    // if we can't find the field path, then add it
                    string key = FieldPath.ToString();
                    if (!_FoundByPathMap.ContainsKey(key))
                    {
                        _FoundByPathMap[key] = 0;
                    }
                    _FoundByPathMap[key]++;
                }

                // Update
                if ((Updater != null) && (_UpdateFrequency > 0) && (_TotalObjects % _UpdateFrequency == 0))
                {
                    // Reached on every _UpdateFrequency-th object, e.g. the 10000th and 20000th
                    // with the default. The names list is filled only in TreeView mode and is null
                    // otherwise. Each entry is a node's ToString; since CountUnderneath is set
                    // only when a subtree finishes, the counts in these entries still read 0.
                    List<string> fullName = null;

                    if(DataMode == ObjectCounterDataMode.TreeView)
                    {
                        fullName = new List<string>();
                        ObjectCounterNode node = currentNode;
                        while(node.Parent != null)
                        {
                            fullName.Insert(0, node.ToString()); // don't just used node.Name since scrolling through smaller objects gets confusing
                            node = node.Parent;
                        }
                    }


                    Updater(dialogId, _TotalObjects, _Depth, fullName);
                }

                if (++_CurrentCount >= 20000)
                {
                    _CurrentCount = 0;
                }

                // we want to do this next level recursion IF this isn't what we want to stop at
                if (!_TypesToStopAt.Contains(objType))
                {
                    // Reached only for types not in the stop set, matched by exact type, so
                    // subclasses are still walked. string is in that set because it is enumerable
                    // and would otherwise be walked one boxed character at a time; the node types
                    // keep the walk out of the tree being built.
                    int subCount = 0;
                    // An enumerable is walked only through its elements, named "[0]", "[1]" and so
                    // on; its fields, such as a list's backing array, are not read.
                    if (obj is IEnumerable)
                    {
                        subCount = ProcessEnumerable(dialogId, obj, name, currentNode);
                    }
                    else
                    {
                        subCount = ProcessObject(dialogId, obj, name, currentNode);
                    }

                    // Takes only the subtree count, so the node itself is excluded.
                    if(currentNode != null)  currentNode.CountUnderneath = subCount;
                    thisNumber += subCount;
                }

                if (this.DataMode == ObjectCounterDataMode.TreeView)
                {

                    if ((currentNode.Nodes != null) && (currentNode.Nodes.Count == 0))
                    {
                        currentNode.Nodes = null;
                    }

                    // The name passed to Count must not be null in TreeView mode, or AddNode
                    // throws here.
                    parentNode.Nodes.AddNode(currentNode);
                }

                // Popped only on the path that pushed it, which keeps _CurrentFieldPath in step
                // with the recursion.
                _CurrentFieldPath.RemoveAt(_CurrentFieldPath.Count - 1);


            }

            _Depth--;
            return thisNumber;
        }

        private int ProcessObject(object dialogId, object obj, string name, ObjectCounterNode parentNode)
        {
            try
            {
                int subCount = 0;

                // Public and non-public instance fields of the runtime type. GetFields does not
                // return private fields declared in base classes, so those are not followed.
                FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                for (int idx = 0; idx < fields.Length; idx++)
                {
                    FieldInfo field = fields[idx];

                    // Stop if we're already at the limit, and no need to continue reading the list since we're done
                    if (AtMaxCount("Field Search"))
                    {
                        break;
                    }

                    // Only class- and interface-typed fields are followed, and a field typed
                    // object counts as a class. Value-type fields are skipped, including structs
                    // that hold references.
                    if (field.FieldType.IsClass || field.FieldType.IsInterface)
                    {
                        object subobj = field.GetValue(obj);
                        if (subobj != null)
                        {
                            subCount += (Count(dialogId, subobj, field.Name, parentNode));
                        }
                    }

                }

                return subCount;
            }
            catch (Exception ex)
            {
                // Objects counted before the failure stay in the total and the found set, but the
                // subtotal collected so far is dropped, so the caller receives 0 for this object's
                // children.
                return ProcessException(obj, name, parentNode, ex);
            }
        }

        private int ProcessEnumerable(object dialogId, object obj, string name, ObjectCounterNode parentNode)
        {
            try
            {
                int subCount = 0;

                // All enumerables are treated specially
                IEnumerator enumerator = (obj as IEnumerable).GetEnumerator();
                // Counts every element, nulls included, so each name matches the element's
                // position in the enumeration.
                int idx = 0;

                while (enumerator.MoveNext())
                {
                    // Stop if we're already at the limit, and no need to continue reading the list since we're done
                    if (AtMaxCount("IEnumerator search"))
                    {
                        break;
                    }

                    object subobj = enumerator.Current;
                    if (subobj != null)
                    {
                        string subName = string.Format("[{0}]", idx);
                        subCount += (Count(dialogId, subobj, subName, parentNode));
                    }

                    idx++;
                }

                return subCount;
            }
            catch (Exception ex)
            {
                // Also covers failures from GetEnumerator and MoveNext, e.g. a collection changed
                // during enumeration.
                return ProcessException(obj, name, parentNode, ex);
            }
        }
        //--------------------------------------------------------------
        // ProcessException
        //--------------------------------------------------------------
        private int ProcessException(object obj, string name, ObjectCounterNode parentNode, Exception ex)
        {
            // In TreeView mode the failure becomes a child node named "name: message" under the
            // object's node; in every mode the result is 0.
            if (this.DataMode == ObjectCounterDataMode.TreeView)
            {
                ObjectCounterNode node = new ObjectCounterNode(parentNode);
                node.Name = String.Format("{0}: {1}", name, ex.Message);
                node.Type = obj.GetType();
                parentNode.Nodes.AddNode(node);
            }

            return 0;
        }

        //--------------------------------------------------------------
        public IDictionary Map
        {
            get
            {
                // Returns the live dictionary itself, so later Count calls change what callers
                // hold; TreeView and None give null.
                if (DataMode == ObjectCounterDataMode.ByFieldPath)
                {
                    return _FoundByPathMap;
                }
                else if (DataMode == ObjectCounterDataMode.ByTypeCount)
                {
                    return _FoundByTypeMap;
                }
                return null;
            }
        }
        //--------------------------------------------------------------
        private bool AtMaxCount(string context)
        {
            // A limit of 10 lets the total reach 11: the check runs before each increment, so the
            // call at total 10 still counts, and every later call returns 0.
            if (_MaxObjects >= 0 && (_TotalObjects > _MaxObjects))
            {
                return true;
            }
            return false;
        }


        //--------------------------------------------------------------
        // LogObjectTree
        // maxLevel is the depth
        //--------------------------------------------------------------
        public void LogObjectTree(int maxLevel)
        {
            if (RootNode != null)
            {
                _IndentText = new StringBuilder("");
                LogObjectTree(RootNode.Nodes, maxLevel, 0);
            }
        }

        //--------------------------------------------------------------
        // LogObjectTree
        //--------------------------------------------------------------
        private void LogObjectTree(ObjectCounterNodeList nodes, int maxLevel, int level)
        {
            if (level <= maxLevel)
            {
                if (nodes != null)
                {
                    foreach (ObjectCounterNode node in nodes)
                    {
                        _IndentText.Append(_IndentTab);
                        LogObjectTree(node.Nodes, maxLevel, level + 1);
                        _IndentText.Remove(_IndentText.Length - _IndentTab.Length, _IndentTab.Length);
                    }
                }
            }
        }

        //--------------------------------------------------------------
        // GetResultsText
        //--------------------------------------------------------------
        public string GetResultsText(string totalString)
        {
            switch (DataMode)
            {
                // totalString is used only by the two map reports; TreeView prints down to
                // DisplayDepth, where -1 means all levels.
                case ObjectCounterDataMode.None: return "";
                case ObjectCounterDataMode.TreeView: return GetObjectTreeText(DisplayDepth);
                case ObjectCounterDataMode.ByTypeCount: return GetResultsByType(totalString);
                case ObjectCounterDataMode.ByFieldPath: return GetResultsByPath(totalString);
                default: throw new Exception("GetResultsText() error");
            }
        }

        //--------------------------------------------------------------
        private string GetResultsByPath(string totalString)
        {
            return CreateDictReport(_FoundByPathMap, totalString);
        }

        //--------------------------------------------------------------
        // _FoundByTypeMap
        //--------------------------------------------------------------
        private string GetResultsByType(string totalString)
        {
            return CreateDictReport(_FoundByTypeMap, totalString);
        }

        //--------------------------------------------------------------
        // CreateDictReport
        //--------------------------------------------------------------
        private string CreateDictReport(Dictionary<string, int> dictionary, string totalString)
        {
            // Sums the counts first so the header can show the total ahead of the sorted lines.
            int totalCount = 0;
            foreach (KeyValuePair<string, int> pair in dictionary)
            {
                totalCount += pair.Value;
            }

            StringBuilder sb = new StringBuilder();
            // totalString is a composite format whose {0} receives the total; literal braces must
            // be doubled, or AppendFormat throws FormatException.
            sb.AppendFormat(totalString, totalCount);


            // Sort by count in descending order
            SortedDictionary<int, List<string>> sortedMap = new SortedDictionary<int, List<string>>();
            foreach (KeyValuePair<string, int> pair in dictionary)
            {
                // Counts are negated so the ascending SortedDictionary yields the largest first,
                // and equal counts share one list in the order the dictionary enumerates them.
                // E.g. {A:3, B:7, C:3} gives a header showing 13, then "7: B", "3: A", "3: C".
                int count = -pair.Value;
                if (!sortedMap.ContainsKey(count))
                {
                    sortedMap.Add(count, new List<string>());
                }
                sortedMap[count].Add(pair.Key);
            }

            int totalSortCount = 0;
            foreach (KeyValuePair<int, List<string>> pair in sortedMap)
            {
                foreach (string key in pair.Value)
                {
                    totalSortCount += -pair.Key;
                    sb.AppendFormat("{0}: {1}\n", -pair.Key, key);
                }
            }

            return sb.ToString();
        }

        //--------------------------------------------------------------
        // MaxFieldDepthText
        //--------------------------------------------------------------
        public string MaxFieldDepthText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                // Index 0, the top-level object's name, is skipped; e.g. [form, m_list, [3]] gives
                // "m_list.[3]", while MaxFieldDepthCount gives 3.
                for (int i = 1; i < _MaxFieldDepth.Count; i++)
                {
                    if (text.Length > 0)
                    {
                        text.Append('.');
                    }
                    text.Append(_MaxFieldDepth[i]);
                }
                return text.ToString();
            }

        }

        //--------------------------------------------------------------
        public int MaxFieldDepthCount
        {
            get
            {
                return _MaxFieldDepth.Count;
            }
        }

        //--------------------------------------------------------------
        // GetObjectTreeText
        // maxLevel is the depth
        //--------------------------------------------------------------
        private string GetObjectTreeText(int maxLevel)
        {
            StringBuilder text = new StringBuilder();

            if (RootNode != null)
            {
                _IndentText = new StringBuilder("");
                GetObjectTreeText(RootNode.Nodes, maxLevel, 0, text);
            }
            return text.ToString();
        }

        //--------------------------------------------------------------
        // GetObjectTreeText
        //--------------------------------------------------------------
        private void GetObjectTreeText(ObjectCounterNodeList nodes, int maxLevel, int level, StringBuilder text)
        {
            // Level 0 is the root's children, and a negative maxLevel means no limit; e.g.
            // maxLevel 1 prints two levels, the root's children and theirs.
            if (maxLevel < 0 || level <= maxLevel)
            {
                if (nodes != null)
                {
                    foreach (ObjectCounterNode node in nodes)
                    {
                        // Each line is the current indent followed by node.ToString(), e.g. "   #0
                        // m_name:String" for a leaf one level down.
                        text.Append(_IndentText.ToString());
                        text.AppendLine(node.ToString());
                        _IndentText.Append(_IndentTab);
                        GetObjectTreeText(node.Nodes, maxLevel, level + 1, text);
                        _IndentText.Remove(_IndentText.Length - _IndentTab.Length, _IndentTab.Length);
                    }
                }
            }
        }

        //--------------------------------------------------------------
        private void Log(string fmt, params object[] args)
        {
        }

        //--------------------------------------------------------------
        public override string ToString()
        {
            return ObjectCount.ToString();
        }

        //--------------------------------------------------------------
        public int ObjectCount
        {
            get
            {
                // Running total across all Count calls on this instance.
                return _TotalObjects;
            }
        }

        //--------------------------------------------------------------
        public ObjectCounterDataMode DataMode { get; private set; }

        //--------------------------------------------------------------
        // VARIABLES
        //--------------------------------------------------------------
        private int _CurrentCount = 0;
        private int _TotalObjects = 0;
        private int _MaxObjects;

    }


}
