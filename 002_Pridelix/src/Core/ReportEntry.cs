/*
 * Holds one report entry as five independent values (name, file, position, EntryKind type and
 * description), each read and written through a property that stores the value unchanged.
 */
using System;

namespace Core
{
    /// <summary>
    /// An item with name, file, position, type and description
    /// </summary>
    sealed class ReportEntry
    {
        /// <summary>
        /// Backing fields: nothing in the class reads or writes them except the matching property.
        /// </summary>
        private string name;
        private string file;
        private int position;
        private EntryKind type;
        private String description;
        /// <summary>
        /// Leaves every field at its default, so callers fill in what they need through the
        /// setters: null for the three strings, 0 for Position and the zero value of EntryKind for
        /// Type.
        /// </summary>
        public ReportEntry()
        {

        }

        /// <summary>
        /// Item name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Item File
        /// </summary>
        public string File
        {
            get
            {
                return file;
            }
            set
            {
                file = value;
            }
        }


        /// <summary>
        /// Item position
        /// </summary>
        public int Position
        {
            get
            {
                return position;
            }
            // There is no range check, so any int is stored as given, including a negative one.
            set
            {
                position = value;
            }
        }


        /// <summary>
        /// Item type
        /// </summary>        
        public EntryKind Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }


        /// <summary>
        /// Item description
        /// </summary>
        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

    }
}
