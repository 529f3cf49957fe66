/*
 * Drives one group entry on the keyboard shortcuts page. It names the entry after the model's
 * group, or "All" when the id matches no group, and draws the group's embedded SVG icon. When the
 * entry is selected, it pushes the group id to every menu shortcut and shortcut controller so they
 * filter themselves. The two controller lists are held by reference, so controllers added to them
 * after this constructor runs are still reached by the selection handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Settings;
using DradaZa;
using Svg;

namespace FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts
{
    public class GroupControlController
    {
        public IKeyboardShortcutsPage PageView
        {
            get;
            private set;
        }
        public IGroupControl GroupView
        {
            get;
            private set;
        }
        public IKeyboardShortcuts Model
        {
            get;
            private set;
        }
        public string GroupId
        {
            get;
            private set;
        }
        public List<MenuShortcutControlController> MenuShortcutControlControllers
        {
            get;
            set;
        }
        public List<ShortcutControlController> ShortcutControlControllers
        {
            get;
            set;
        }

        public GroupControlController(IKeyboardShortcutsPage pageView, IGroupControl groupView, IKeyboardShortcuts model, string groupId, List<MenuShortcutControlController> menuShortcutControlControllers, List<ShortcutControlController> shortcutControlControllers)
        {
            PageView = pageView;
            GroupView = groupView;
            Model = model;
            GroupId = groupId;
            // The id is copied into the view's Tag because the Selected handler reads it back from
            // the sender, not from GroupId.
            GroupView.Tag = GroupId;
            MenuShortcutControlControllers = menuShortcutControlControllers;
            ShortcutControlControllers = shortcutControlControllers;
            
            // An empty id, as used for the "All" entry, or any id GetGroup cannot resolve keeps
            // this default name and gets no icon.
            var groupName = "All";
            var group = Model.GetGroup(GroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            GroupView.SetName(groupName);

            if (group != null) {
                // The using block disposes the stream, and a null stream is skipped, leaving the
                // entry without an image.
                using (Stream svgStream = ResourceHelper.GetEmbeddedResourceAsStream(group.SvgImage)) {
                    if (svgStream != null) {
                        try
                        {
                            var svg = SvgDocument.Open<SvgDocument>(svgStream);
                            // The SVG is set to 21 by 21 before rasterising, so every group icon
                            // is drawn at the same size.
                            svg.Width = 21;
                            svg.Height = 21;
                            GroupView.SetImage(svg.Draw());
                        }
                        catch
                        {
                            // If Svg can't be loaded don't bother showing any image
                        }
                    }
                }
            }

            GroupView.Selected += OnGroupViewSelected;
        }

        private void OnGroupViewSelected(object sender, EventArgs e)
        {
            var sendingGroupView = sender as IGroupControl;
            if (sendingGroupView != null)
            {
                string groupId = null;
                var groupId_ = sendingGroupView.Tag as string;
                // An empty Tag, which the "All" entry carries, becomes null before being passed
                // on, so the filters receive null rather than an empty string.
                if (groupId_ != null && !string.IsNullOrEmpty(groupId_))
                {
                    groupId = groupId_;
                }
                // Menu shortcuts and ordinary shortcuts are given the same group id, so both lists
                // filter to the same group.
                foreach (var controller in MenuShortcutControlControllers)
                {
                    controller.FilterByGroupId(groupId);
                }
                foreach (var controller in ShortcutControlControllers)
                {
                    controller.FilterByGroupId(groupId);
                }
            }
        }

        public void Select() {
            GroupView.Select();
        }
    }
}
