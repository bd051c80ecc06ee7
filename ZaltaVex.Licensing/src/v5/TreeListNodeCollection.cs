/*
 * Keeps TreeListNode items in the List inherited from WithEventsCollection, giving it a typed
 * surface. Each member reaches List directly, except the two AddRange overloads, which call Add
 * once per item in order.
 */
using System;
using System.Collections.Generic;

namespace ZaltaVex.Licensing.v5
{
    internal sealed class TreeListNodeCollection : WithEventsCollection
    {
        public TreeListNodeCollection()
        {
        }

        public TreeListNode this[int index]
        {
            get
            {
                // The as cast returns null instead of throwing when the stored item is not a
                // TreeListNode.
                return List[index] as TreeListNode;
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(TreeListNode node)
        {
            return List.Add(node);
        }

        public void AddRange(TreeListNode[] nodes)
        {
            // A null array is silently ignored, but null elements inside a non-null array are
            // still passed to Add.
            if (nodes == null)
                return;
            foreach (TreeListNode node in nodes)
                Add(node);
        }

        public void AddRange(TreeListNodeCollection nodes)
        {
            if (nodes == null)
                return;

            TreeListNode node;
            foreach (object innerNode in nodes)
            {
                // Unlike the indexer's as cast, this direct cast throws InvalidCastException if
                // the source holds an item that is not a TreeListNode.
                node = (TreeListNode)innerNode;
                Add(node);
            }
        }

        public void Insert(int index, TreeListNode node)
        {
            List.Insert(index, node);
        }

        public void Remove(TreeListNode node)
        {
            List.Remove(node);
        }

        public void CopyTo(TreeListNode[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(TreeListNode node)
        {
            return List.IndexOf(node);
        }

        public bool Contains(TreeListNode node)
        {
            return List.Contains(node);
        }
    }
}
