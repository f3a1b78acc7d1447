using System.Collections;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// A doubly linked list whose nodes are handed out, so callers can insert after and remove a
    /// node they hold. An empty pseudo node closes the ring: it is the Previous of the first node
    /// and the Next of the last one.
    /// </summary>
    public class LinkedList2<T> : IEnumerable<T>
    {
        private readonly Node _pseudoNode;

        public LinkedList2()
        {
            _pseudoNode = new Node(default(T), true);
            _pseudoNode.NextNode = _pseudoNode;
            _pseudoNode.PreviousNode = _pseudoNode;
        }

        public ILinkedListNode<T> AddTail(T item)
        {
            return Insert(_pseudoNode.PreviousNode, item);
        }

        /// <summary>
        /// Inserts after the given node of this list; after the pseudo node means at the head.
        /// </summary>
        public ILinkedListNode<T> Insert(ILinkedListNode<T> after, T item)
        {
            var previous = (Node)after;
            var node = new Node(item, false);
            node.PreviousNode = previous;
            node.NextNode = previous.NextNode;
            previous.NextNode.PreviousNode = node;
            previous.NextNode = node;
            return node;
        }

        /// <summary>
        /// The removed node keeps its links, so a walk that stands on it can still move on.
        /// </summary>
        public void Remove(ILinkedListNode<T> node)
        {
            var removed = (Node)node;
            removed.PreviousNode.NextNode = removed.NextNode;
            removed.NextNode.PreviousNode = removed.PreviousNode;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var node = _pseudoNode.NextNode; node != _pseudoNode; node = node.NextNode)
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
            public Node(T item, bool isPseudoNode)
            {
                Item = item;
                IsPseudoNode = isPseudoNode;
            }

            public Node NextNode;
            public Node PreviousNode;

            public T Item { get; set; }

            public ILinkedListNode<T> Next => NextNode;

            public ILinkedListNode<T> Previous => PreviousNode;

            public bool IsPseudoNode { get; private set; }
        }
    }
}
