/*
 * A tree node that holds child nodes under integer ids, with each id unique within the node. Items
 * gathers every child's Items, which makes it recursive through nested nodes. AllChildNodes
 * descends only through children of this exact node type and returns only leaves, skipping the
 * internal nodes themselves. Children sit in an insertion-ordered list that is scanned linearly. A
 * missing id yields a default Entry whose TheNode is default, null for reference types, and this
 * is the not-found signal used by the indexer, GetChildNode and RemoveChildNode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Alpha.HierarchicalContainer
{
    [DebuggerDisplay("Count = {_children.Count}")]
    public class HierarchicalContainerInternalNode<TItem, TNodeBase> : IHierarchicalContainer<TItem>
        where TNodeBase : IHierarchicalContainer<TItem>
    {
        readonly List<Entry> _children;

        public HierarchicalContainerInternalNode()
        {
            _children = new List<Entry>();
        }

        public HierarchicalContainerInternalNode(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Each child is registered under the Index that WithIndices pairs with it. A null child
        /// throws ArgumentNullException.
        /// </summary>
        public HierarchicalContainerInternalNode(IEnumerable<TNodeBase> childNodes)
            :this()
        {
            foreach (var child in childNodes.WithIndices())
            {
                AddChildNode(child.Index, child.Item);
            }
        }

        public IEnumerable<TItem> Items => _children.SelectMany(t => t.TheNode.Items);
        public IEnumerable<TNodeBase> DirectChildNodes => _children.Select(t => t.TheNode);

        public IEnumerable<IHierarchicalContainer<TItem>> AllChildNodes
        {
            get
            {
                return DirectChildNodes.OfType<HierarchicalContainerInternalNode<TItem, TNodeBase>>()
                    .SelectMany(t => t.AllChildNodes)
                    .Concat(DirectChildNodes.OfType<HierarchicalContainerLeaf<TItem>>().Cast<IHierarchicalContainer<TItem>>());
            }
        }

        public string Name { get; set; }

        public TNodeBase this[int id]
        {
            get
            {
                return _children.FirstOrDefault(t => t.Id == id).TheNode;
            }
            set
            {
                var oldNode = _children.FirstOrDefault(t => t.Id == id);
                // Assigning the node already stored is a no-op. Otherwise any existing node is
                // removed first, so a replacement does not hit the duplicate-id check in
                // AddChildNode. Assigning null only removes the node, and if that id is absent
                // nothing happens.
                if (ReferenceEquals(oldNode.TheNode, value))
                {
                    return;
                }

                if (oldNode.TheNode != null)
                {
                    RemoveChildNode(id);
                }

                if (value != null)
                {
                    AddChildNode(id, value);
                }
            }
        }

        public int AddChildNode(TNodeBase node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            // Picks the lowest unused id. With ids {0, 1, 3} taken, 0 and 1 are skipped and 2 is
            // returned. The search rescans the list for every candidate.
            int newNodeId = 0;
            while (newNodeId < int.MaxValue)
            {
                if (_children.Any(t => t.Id == newNodeId))
                {
                    newNodeId++;
                    continue;
                }

                break;
            }

            var entry = new Entry { Id = newNodeId, TheNode = node };
            _children.Add(entry);
            return newNodeId;
        }

        public void AddChildNode(int id, TNodeBase node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            // An explicit id must not already be in use; a duplicate id throws instead of
            // replacing the node.
            if (_children.Any(t => t.Id == id))
            {
                throw new ArgumentException($"Node with id {id} already added.");
            }

            var entry = new Entry { Id = id, TheNode = node };
            _children.Add(entry);
        }

        public TNodeBase GetChildNode(int id)
        {
            return _children.FirstOrDefault(t => t.Id == id).TheNode;
        }

        public void RemoveChildNode(int id)
        {
            var entry = _children.FirstOrDefault(t => t.Id == id);
            if (entry.TheNode == null)
            {
                throw new ArgumentException($"Node with id {id} not found.");
            }

            // Entry uses default struct equality, comparing Id and TheNode, so the entry just
            // found is the one removed.
            _children.Remove(entry);
        }

        struct Entry
        {
            public int Id;
            public TNodeBase TheNode;
        }
    }
}
