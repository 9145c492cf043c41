/*
 * Serializable data holders: AnnotationRights stores a separate Permissions value for each
 * annotation kind, and Stamp pairs an id and display name with its own Permissions.
 */
using System;
namespace Nornenia.Archive
{
    [Serializable()]
    public class AnnotationRights
    {
        public Permissions FLineItem;
        public Permissions LineItem;
        public Permissions HiliteItem;
        public Permissions NoteItem;
        public Permissions StickyNoteItem;
        public Permissions TextNoteItem;
        public Permissions TypedTextItem;
        public Permissions NoteInternItem;

        /// <summary>
        /// Grants ALLOW_ALL to every kind except NoteInternItem, which starts at NONE.
        /// </summary>
        public AnnotationRights()
        {
            FLineItem = Permissions.ALLOW_ALL;
            LineItem = Permissions.ALLOW_ALL;
            HiliteItem = Permissions.ALLOW_ALL;
            NoteItem = Permissions.ALLOW_ALL;
            StickyNoteItem = Permissions.ALLOW_ALL;
            TextNoteItem = Permissions.ALLOW_ALL;
            TypedTextItem = Permissions.ALLOW_ALL;
            NoteInternItem = Permissions.NONE;
        }

        /// <summary>
        /// Applies one value to all eight kinds, so unlike the default constructor this can grant
        /// NoteInternItem.
        /// </summary>
        public AnnotationRights(Permissions permissions)
        {
            FLineItem = permissions;
            LineItem = permissions;
            HiliteItem = permissions;
            NoteItem = permissions;
            StickyNoteItem = permissions;
            TextNoteItem = permissions;
            TypedTextItem = permissions;
            NoteInternItem = permissions;
        }
    }
    [Serializable()]
    public class Stamp
    {
        public int Stampid;
        public string Displayname;
        public Permissions Permissions;

        /// <summary>
        /// Leaves Stampid at 0, Displayname null and Permissions at the enum's zero value.
        /// </summary>
        public Stamp() { }

        public Stamp(int id, string display, Permissions permissions)
        {
            Stampid = id;
            Displayname = display;
            Permissions = permissions;
        }

        /// <summary>
        /// Permissions is not assigned here, so it keeps the enum's zero value.
        /// </summary>
        public Stamp(int id, string display)
        {
            Stampid = id;
            Displayname = display;
        }
    }
}
