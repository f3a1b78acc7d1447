using System.Collections;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// A ring of nodes with no end: the last node's Next is the Head and the Head's Previous is
    /// the last node, so a walk over polygon edges can always take node.Next. Enumeration starts
    /// at Head and visits each node once.
    /// </summary>
    public class CircularLinkedList<T> : IEnumerable<T>
    {
        private Node _head;

        public CircularLinkedList()
        {
        }

        public CircularLinkedList(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public int Count { get; private set; }

        /// <summary>
        /// Null while the list is empty.
        /// </summary>
        public ILinkedListNode<T> Head => _head;

        public IEnumerable<ILinkedListNode<T>> Nodes
        {
            get
            {
                var node = _head;
                for (var i = 0; i < Count; i++)
                {
                    yield return node;
                    node = node.NextNode;
                }
            }
        }

        /// <summary>
        /// Adds at the end of the ring, just before Head.
        /// </summary>
        public void Add(T item)
        {
            var node = new Node(item);
            if (_head == null)
            {
                node.NextNode = node;
                node.PreviousNode = node;
                _head = node;
            }
            else
            {
                var last = _head.PreviousNode;
                node.PreviousNode = last;
                node.NextNode = _head;
                last.NextNode = node;
                _head.PreviousNode = node;
            }

            Count++;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var node in Nodes)
            {
                yield return node.Item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private sealed class Node : ILinkedListNode<T>
        {
            public Node(T item)
            {
                Item = item;
            }

            public Node NextNode;
            public Node PreviousNode;

            public T Item { get; set; }

            public ILinkedListNode<T> Next => NextNode;

            public ILinkedListNode<T> Previous => PreviousNode;

            public bool IsPseudoNode => false;
        }
    }
}
