using System;

namespace Fungus
{
    /// <summary>
    /// Attribute for command info. This is used by editor and menu system.
    /// </summary>
    public class CommandInfoAttribute : Attribute
    {
        /// <summary>
        /// Command attribute constructor. This is used by the editor and the menu system.
        /// </summary>
        /// <param name="category">Category name should be "" if unsorted, otherwise for example "Flow" or "Graphics".</param>
        /// <param name="commandName">Name of the command in the menu, multiple seperated with / such as Boo/Far.</param>
        /// <param name="helpText">Help text shown in the inspector and in the help.</param>
        /// <param name="priority">Priority used for ordering commands in the add menu.</param>
        public CommandInfoAttribute(string category, string commandName, string helpText, int priority = 0)
        {
            // Arguments are stored as given, without checks, and stay settable afterwards through
            // the public properties.
            this.Category = category;
            // A slash makes a submenu path: "Boo/Far" lists the entry Far under Boo.
            this.CommandName = commandName;
            this.HelpText = helpText;
            // Omitting priority stores 0, the same value ChangeObject passes explicitly.
            this.Priority = priority;
        }

        /// <summary>
        /// Category in the command menu. 
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Command name subdirectory and command name in one.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// The help text is displayed as a tooltip in the inspector and help pages.
        /// </summary>
        public string HelpText { get; set; }

        /// <summary>
        /// Priority is used for ordering commands.
        /// </summary>
        public int Priority { get; set; }
    }
}
