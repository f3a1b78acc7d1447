/*
 * Forwards side browser events to the owner: enabling the browser, and choosing a manufacturer or
 * a series within it.
 */
using Priteza.WP.ViewModel.Commands.Sidebrowser;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.ViewModel.Actions {
  public class SidebrowserActions {
    private readonly UiProxy _owner;

    /// <summary>
    /// Only the owner is kept; the context parameter is accepted but not stored.
    /// </summary>
    public SidebrowserActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
    }

    public void OnSidebrowserEnabled() {
      _owner.RunAndLog(new USidebrowserEnabled());
    }

    public void OnManufacturerChanged(RootSidebrowserCategoryNode manufacturer) {
      _owner.RunAndLog(new Commands.LeftPanel.UManufacturersListItemClick(manufacturer));
    }

    /// <summary>
    /// A series change sends both the manufacturer node and the series node in one command.
    /// </summary>
    public void OnSeriesChanged(RootSidebrowserCategoryNode manufacturer,
      ChildSidebrowserCategoryNode seriesItem) {
      _owner.RunAndLog(new Commands.LeftPanel.USeriesListItemClick(manufacturer, seriesItem));
    }
  }
}
