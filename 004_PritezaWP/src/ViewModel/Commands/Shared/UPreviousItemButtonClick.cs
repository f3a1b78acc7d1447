/*
 * Sets the shared iteration step to the Previous node, so Run moves the selection backwards
 * through the chosen collection.
 */
using System;
using Suo;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;
using Priteza.WP.Views;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    [ObjMember(Name = "ucommandpreviousitem", 
        Type = "UPreviousItemButtonClick_")]
    // ReSharper disable once InconsistentNaming
    internal class UPreviousItemButtonClick
        : UIterateSelectedObjectCommand
    {
        public UPreviousItemButtonClick() : base(
            node => node.Previous.Item)
        {
        }
    }
}
