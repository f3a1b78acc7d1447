using System.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class BindingExtensionsTests
    {
        private class Parent : BindingParent
        {
            private readonly object _item;
            public Parent(object item) { _item = item; }
            public override object DataModelParent => _item;
            public override void Accept(IBindingParentVisitor visitor) { }
        }

        private class Child : ItemBindingChild<object>
        {
            public Child(object item) : base(item) { }
            public override void Accept(IBindingChildVisitor visitor) { }
        }

        [Fact]
        public void BindingsAreFoundByReferenceFromEitherSide()
        {
            var room = new Room(Distance.FromMM(2500));
            string wall = "wall", otherWall = "other wall", equalToWall = new string("wall".ToCharArray());
            object door = new object(), window = new object();
            room.Bindings.Add(new Binding(new Parent(wall), new Child(door)));
            room.Bindings.Add(new Binding(new Parent(otherWall), new Child(window)));
            room.Bindings.Add(new Binding(new Parent(wall), new Child("label")));

            Assert.Equal(2, wall.GetChildBindings(room).Count());
            Assert.Empty(equalToWall.GetChildBindings(room));
            // A sequence counts as many parents; only children of the asked type come back.
            Assert.Equal(new[] { door, "label", window }, new object[] { wall, otherWall }.GetBoundChildren<object>(room));
            Assert.Equal(new[] { "label" }, wall.GetBoundChildren<string>(room));

            Assert.True(window.TryGetParentBinding(room, out var binding));
            Assert.Same(otherWall, binding.Parent.DataModelParent);
            Assert.False(new object().TryGetParentBinding(room, out binding));
            Assert.Null(binding);
        }
    }
}
