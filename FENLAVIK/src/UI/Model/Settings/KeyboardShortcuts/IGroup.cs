/*
 * A named shortcut group with a description and SVG image; Load takes a local group and returns an
 * IGroup.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IGroup : IKeyboardShortcutsVisitee {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        string SvgImage { get; }

        IGroup Load(IGroup localObject);
    }
}
