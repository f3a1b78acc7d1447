using System;
using System.Linq;
using Alpha.HierarchicalContainer;
using Xunit;

namespace Priteza.Tests.AlphaTests
{
    public class HierarchicalContainerTests
    {
        [Fact]
        public void NodeTakesLowestFreeIdAndIndexerReplacesOrRemoves()
        {
            var root = new HierarchicalContainerInternalNode<int, IHierarchicalContainer<int>>();
            var a = new HierarchicalContainerLeaf<int>("a");
            var b = new HierarchicalContainerLeaf<int>("b");
            root.AddChildNode(3, a);
            Assert.Equal(0, root.AddChildNode(b));
            Assert.Equal(1, root.AddChildNode(b));
            Assert.Throws<ArgumentException>(() => root.AddChildNode(3, b));

            root[0] = null;
            Assert.Null(root.GetChildNode(0));
            Assert.Equal(0, root.AddChildNode(a));
            root[3] = b;
            Assert.Same(b, root[3]);
            Assert.Throws<ArgumentException>(() => root.RemoveChildNode(7));
        }

        [Fact]
        public void ItemsAndLeavesAreCollectedThroughNestedNodes()
        {
            var leaf1 = new HierarchicalContainerLeaf<int>();
            leaf1.AddItems(new[] { 1, 2 });
            var leaf2 = new HierarchicalContainerLeaf<int>();
            leaf2.AddItem(3);
            var inner = new HierarchicalContainerInternalNode<int, IHierarchicalContainer<int>>(new[] { leaf2 });
            var root = new HierarchicalContainerInternalNode<int, IHierarchicalContainer<int>>(
                new IHierarchicalContainer<int>[] { leaf1, inner });

            Assert.Equal(new[] { 1, 2, 3 }, root.Items.OrderBy(t => t));
            Assert.Equal(new IHierarchicalContainer<int>[] { leaf2, leaf1 }, root.AllChildNodes);

            Assert.Throws<InvalidOperationException>(() => leaf1.AddItem(2));
            leaf1.RemoveItem(1);
            Assert.Throws<InvalidOperationException>(() => leaf1.RemoveItem(1));
            Assert.Equal(new[] { 2, 3 }, root.Items.OrderBy(t => t));
        }
    }
}
