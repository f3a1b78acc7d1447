namespace Alpha {
    /**
     * A common interface for wrapper objects containing a list node: LinkedList<T> forces you to wrap your data within a non-public class, while not providing an empty star node. This interface provides a white-box approach to
     * a doubly linked list node
     **/
    public interface ILinkedListNode<T> {
        T Item {
            get;
            set;
        }

        ILinkedListNode<T> Next {
            get;
        }

        ILinkedListNode<T> Previous {
            get;
        }

        /// <summary>
        /// True for the empty sentinel node, whose Item is not list data.
        /// </summary>
        bool IsPseudoNode {
            get;
        }
    }
}
