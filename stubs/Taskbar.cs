// Stand-in for the Windows API Code Pack's taskbar (Microsoft.WindowsAPICodePack.Taskbar):
// the Windows 7 taskbar is a host these machines lack. It keeps the thumbnail buttons a window
// adds, with only the members WordDic calls; nothing is shown.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();
        private readonly ThumbnailToolBarManager thumbnailToolBars = new ThumbnailToolBarManager();

        public static TaskbarManager Instance
        {
            get { return instance; }
        }

        public ThumbnailToolBarManager ThumbnailToolBars
        {
            get { return thumbnailToolBars; }
        }
    }

    public class ThumbnailToolBarManager
    {
        private readonly Dictionary<IntPtr, List<ThumbnailToolBarButton>> buttons = new Dictionary<IntPtr, List<ThumbnailToolBarButton>>();

        public void AddButtons(IntPtr windowHandle, params ThumbnailToolBarButton[] buttonList)
        {
            if (!buttons.ContainsKey(windowHandle))
            {
                buttons[windowHandle] = new List<ThumbnailToolBarButton>();
            }
            buttons[windowHandle].AddRange(buttonList);
        }
    }

    public class ThumbnailToolBarButton
    {
        public ThumbnailToolBarButton(Icon icon, string tooltip)
        {
            Icon = icon;
            Tooltip = tooltip;
        }

        public Icon Icon { get; private set; }

        public string Tooltip { get; private set; }

        public event EventHandler<ThumbnailButtonClickedEventArgs> Click;
    }

    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
    }
}
