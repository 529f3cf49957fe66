using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Shorcut group.
    /// </summary>
    [XmlRoot("Group")]
    public class Group : IKeyboardShortcutsVisitee
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [XmlAttribute("Id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute("Name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the SVG image.
        /// </summary>
        /// <value>The SVG image.</value>
        [XmlAttribute("SvgImage")]
        public string SvgImage { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// A parameterless constructor is required by XmlSerializer.
        /// </summary>
        public Group()
        {
        }

        public Group(string id)
        {
            Id = id;
        }
                
        /// <summary>
        /// Retrieve the result of the passed visitor
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="visitor">Result computor</param>
        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Double dispatch: the overload of Visit that gets called is chosen by the static type
            // Group.
            return visitor.Visit(this);
        }
    }
}
