using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Implements the base logic required for all groups of keyboard shortcuts.
    /// </summary>
    public class Group : IGroup, IKeyboardShortcutsVisitee, IEquatable<IGroup>
    {
        #region Properties

        public string Id { get; protected set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public string SvgImage { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        /// <param name="id">The unique identifier for this group.</param>
        /// <param name="name">The name of the group displayed to the user.</param>
        /// <param name="description">The description of the group displayed to the user.</param>
        /// <param name="svgImage">The XML containing the SVG for a portrayal of this group.</param>
        public Group(string id, string name, string description, string svgImage)
        {
            // Null text becomes empty so Equals and GetHashCode can call methods on these values
            // without a null check.
            this.Id = id ?? string.Empty;
            this.Name = name ?? string.Empty;
            this.Description = description ?? string.Empty;
            this.SvgImage = svgImage ?? string.Empty;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a copy of this group.
        /// </summary>
        /// <param name="localObject">Data corresponding to this instance of a Group from the Local configuration.</param>
        public virtual IGroup Load(IGroup localObject)
        {
            // Returns a new Group built from this instance's values; localObject is not read here.
            return new Group(Id, Name, Description, SvgImage);
        }

        #endregion

        #region Visitor
        
        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Passes this instance with static type Group, so the visitor's Group overload runs
            // even for subclasses that do not override Accept.
            return visitor.Visit(this);
        }

        #endregion

        #region Technical Stuff

        /// <summary>
        /// Determines if this group equals another one. Two groups are equal when their
        /// unique identifiers, names, and descriptions are all identical.
        /// </summary>
        /// <param name="obj">Another instance of an IGroup with which to check for equality.</param>
        /// <returns>True if this instance appears to be equal to the other one.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IGroup);
        }

        /// <summary>
        /// Determines if this group equals another one. Two groups are equal when their
        /// unique identifiers, names, and descriptions are all identical.
        /// </summary>
        /// <param name="other">Another instance of an IGroup with which to check for equality.</param>
        /// <returns>True if this instance appears to be equal to the other one.</returns>
        public bool Equals(IGroup other)
        {
            // SvgImage is left out, so groups differing only in their image are equal; a null
            // other gives false because string.Equals(null) is false.
            return
                Id.Equals(other?.Id) &&
                Name.Equals(other?.Name) &&
                Description.Equals(other?.Description);
        }

        /// <summary>
        /// Provides a hash code for this group.
        /// </summary>
        /// <returns>An integer representing a hash code for this group object.</returns>
        public override int GetHashCode()
        {
            int hashCode = 1829809407;

            // Hashes the same three fields Equals compares; keep both in step or hashed
            // collections break.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);

            return hashCode;
        }

        #endregion
    }
}
