/*
 * Models one node of a file tree for WPF binding: a full path, its file type, child nodes, an
 * indent level and visibility. The display text and tooltip are both derived from the same Name
 * path. The icon is rebuilt from Type on each read, and only IsExpanded raises PropertyChanged, so
 * other properties changed after binding do not refresh the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Core;

namespace Pridelix
{
    public sealed class FileListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Full path of the file. Text takes its last segment, and ToolTipText shows it whole.
        /// </summary>
        public string Name;
        List<FileListItem> children;
        int level;
        bool visible;
        BitmapImage img;
        bool expanded;
        FileType filetype;
        /// <summary>
        /// Unlike ListItem, a new node starts with an empty child list rather than null, and it
        /// starts visible.
        /// </summary>
        public FileListItem()
        {
            Children = new List<FileListItem>();
            visible = true;
        }
        /// <summary>
        /// The file name part of Name. For example, docs\main.tex gives main.tex.
        /// </summary>
        public string Text
        {
            get
            {
                return Path.GetFileName(Name);
            }
        }
        public List<FileListItem> Children
        {
            get { return children; }
            set { children = value; }
        }
        public string ToolTipText
        {
            get
            {
                return Name;
            }
        }
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        public bool IsVisible
        {
            get { return visible; }
            set { visible = value; }
        }
        /// <summary>
        /// A new BitmapImage is created on every read for the four listed types. For any other
        /// type, the last image cached in img is returned, which is null if none was ever set.
        /// </summary>
        public BitmapImage Img
        {
            get
            {
                switch (Type)
                {
                    case FileType.Project:
                        img = new BitmapImage(new Uri(StringResources.fc(120980), UriKind.RelativeOrAbsolute));
                        break;
                    case FileType.Latex:
                        img = new BitmapImage(new Uri(StringResources.fc(121075), UriKind.RelativeOrAbsolute));
                        break;
                    case FileType.Bibtex:
                        img = new BitmapImage(new Uri(StringResources.fc(121164), UriKind.RelativeOrAbsolute));
                        break;
                    case FileType.Image:
                        img = new BitmapImage(new Uri(StringResources.fc(128606), UriKind.RelativeOrAbsolute));
                        break;
                }
                return img;
            }
        }
        public bool IsExpanded
        {
            get
            {
                return expanded;
            }
            set
            {
                // Notifies only on a real change, so setting the same value again raises no event.
                if (expanded != value)
                {
                    expanded = value;
                    OnPropertyChanged(StringResources.fc(128585));
                }
            }
        }
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public FileType Type
        {
            get
            {
                return filetype;
            }
            set
            {
                filetype = value;
            }
        }
        /// <summary>
        /// Type name joined with the full path. The same path under two different types therefore
        /// gives two different IDs.
        /// </summary>
        public string ID
        {
            get
            {
                return (Type.ToString() + Name);
            }
        }
    }
}
