/*
 * Counts the objects reachable from a root by reflection, walking instance fields and enumerable
 * items depth first, and can build a tree of ObjectTallyNode entries describing the walk. The
 * public Count resets the seen set and starts a walk, while Add walks another root into the same
 * totals and tree. The private Count, ProcessObject and ProcessEnumerable recurse into one
 * another. They share _FoundObjects so each distinct object is descended only once, and they share
 * _Depth and _TotalObjects to cut the walk off at MaxDepth and at the object cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Elmetor.Portability;

namespace Elmetor.Ops.CommandHandlers
{
    public class ObjectTallyer
    {
        public int ObjectCount;
        public int MaxDepth = 100;
        public ObjectTallyNodeList ObjectTree;
        /// <summary>
        /// Objects of these exact types are counted but their contents are not walked, so a
        /// string's characters are never visited.
        /// </summary>
        UniqueSet<Type> _TypesToStopAt = new UniqueSet<Type>() { typeof(string) };
        UniqueSet<object> _FoundObjects = new UniqueSet<object>();
        bool _CreateObjectTree;

        int _Depth, _CurrentCount, _TotalObjects, _MaxObjects, _Indent;

        public void Count(object obj, string name, bool createObjectTree, int maxObjects)
        {
            _FoundObjects.Clear();
            // The tallyer is marked as seen, so a root that refers back to it does not cause its
            // own fields to be counted.
            _FoundObjects.Add(this);
            _CreateObjectTree = createObjectTree;
            if (_CreateObjectTree)
            {
                ObjectTree = new ObjectTallyNodeList();
            }
            _MaxObjects = maxObjects;
            _Depth = 0;
            // ObjectTree stays null when no tree is requested, and the private Count touches the
            // list only when the tree flag is set.
            ObjectCount = Count(obj, name, ObjectTree);
        }

        public void Add(object obj, string name)
        {
            _Depth = 0;
            // Neither the seen set nor the tree is reset, so objects already counted by an earlier
            // walk count only as references.
            ObjectCount += Count(obj, name, ObjectTree);
        }

        private int Count(object obj, string name, ObjectTallyNodeList currentList)
        {
            // Once the cap or the depth limit is passed, the call returns 0 without counting or
            // recording anything.
            if (_TotalObjects > _MaxObjects)
            {
                return 0;
            }
            if (_Depth > MaxDepth)
            {
                return 0;
            }
            ++_Depth;
            // Every call that gets past the limits counts 1, including a repeated reference, which
            // is tallied but not descended. For example, a new object with one field holding a new
            // field-less object and one string field returns 1 + 1 + 1 = 3.
            int count = 1;

            if (obj != null)
            {
                if (_FoundObjects.Contains(obj))
                {
                    if (_CreateObjectTree)
                    {
                        ObjectTallyNode node = new ObjectTallyNode();
                        node.Name = name;
                        node.Type = obj.GetType();
                        node.IsReferenced = true;
                        currentList.Add(node);
                    }
                }
                else
                {
                    // Only first visits raise _TotalObjects, so the cap applies to distinct
                    // objects.
                    _TotalObjects++;
                    if (++_CurrentCount >= 20000)
                    {
                        _CurrentCount = 0;
                    }
                    ObjectTallyNode node = null;
                    ObjectTallyNodeList levelList = null;
                    // Recorded as seen with or without a tree, so shared objects are walked once
                    // and cycles end here.
                    _FoundObjects.Add(obj);
                    if (_CreateObjectTree)
                    {
                        node = new ObjectTallyNode();
                        node.Name = name;
                        node.Type = obj.GetType();
                        node.Nodes = new ObjectTallyNodeList();
                        currentList.Add(node);
                        levelList = node.Nodes;
                    }
                    if (!_TypesToStopAt.Contains(obj.GetType()))
                    {
                        int subcount = 0;
                        // An enumerable has its items walked instead of its fields.
                        if (obj is IEnumerable)
                        {
                            subcount = ProcessEnumerable(obj, name, levelList);
                        }
                        else
                        {
                            subcount = ProcessObject(obj, name, levelList);
                        }
                        if (node != null)
                        {
                            node.CountUnderneath = subcount;
                        }
                        count += subcount;
                    }

                    // nullify the node if it's empty for readability sake.
                    if (node != null && node.Nodes.Count == 0)
                    {
                        node.Nodes = null;
                    }
                }
            }

            --_Depth;
            return count;
        }

        private int ProcessObject(object obj, string name, ObjectTallyNodeList currentList)
        {
            try
            {
                int count = 0;

                // Returns the public and non-public fields of the runtime type; this reflection
                // call does not return private fields declared on base classes.
                FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                for (int ix = 0; ix < fields.Length; ++ix)
                {
                    FieldInfo fi = fields[ix];
                    // Only reference-type fields are followed; struct and pointer fields, and any
                    // objects held inside them, are skipped.
                    if (fi.FieldType.IsClass && !fi.FieldType.IsPointer)
                    {
                        object subobj = fi.GetValue(obj);
                        if(subobj != null)
                        {
                            count += Count(subobj, fi.Name, currentList);
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {

                // When a tree is built, a failure records the object as seen and adds a node whose
                // name carries the exception message; either way the contents count as 0.
                if (_CreateObjectTree)
                {
                    _FoundObjects.Add(obj);
                    ObjectTallyNode node = new ObjectTallyNode();
                    node.Name = $"{name}: {ex.Message}";
                    node.Type = obj.GetType();
                    node.Nodes = new ObjectTallyNodeList();
                    currentList.Add(node);

                }
                return 0;
            }
        }

        private int ProcessEnumerable(object obj, string name, ObjectTallyNodeList currentList)
        {
            try
            {
                int count = 0;
                IEnumerable enumerable = obj as IEnumerable;
                var enumerator = enumerable.GetEnumerator();

                int ix = 0;
                while(enumerator.MoveNext())
                {
                    object subobj = enumerator.Current;

                    if (subobj != null)
                    {
                        // Items are named by position, such as "[2]"; ix also advances for null
                        // items, so each name matches the item's position.
                        string name2 = $"[{ix}]";
                        count += Count(subobj, name2, currentList);
                    }
                    ix++;
                }

                return count;
            }
            catch (Exception ex)
            {
                if (_CreateObjectTree)
                {
                    _FoundObjects.Add(obj);
                    ObjectTallyNode node = new ObjectTallyNode();
                    node.Name = $"{name}: enum: {ex.Message}";
                    node.Type = obj.GetType();
                    node.Nodes = new ObjectTallyNodeList();
                    currentList.Add(node);
                }


                return 0;
            }
        }

        public void DisplayObjectTree()
        {
            _Indent = 0;
            DisplayObjectTree(ObjectTree);
        }

        private void DisplayObjectTree(ObjectTallyNodeList tree)
        {
            if (tree != null)
            {
                foreach (ObjectTallyNode node in tree)
                {
                    _Indent++;
                    DisplayObjectTree(node.Nodes);
                    _Indent--;
                }
            }
        }

        private void Log(string fmt, params object[] args)
        {
        }
    }

    public class ObjectTallyNode
    {
        public string Name;
        public Type Type;
        public int CountUnderneath;
        public ObjectTallyNodeList Nodes;
        public bool IsReferenced;

        public override string ToString()
        {
            // A repeat reference named "_items" of type List`1, for example, prints as "<- _items
            // (0): List`1", because referenced nodes never set CountUnderneath.
            return string.Format("{0}{1} ({2}): {3}",
                IsReferenced ? "<- " : "",
                Name, CountUnderneath, Type.Name);
        }
    }

    public class ObjectTallyNodeList : List<ObjectTallyNode>
    {
    }
}
