/*
 * Loads template descriptions from an XML file and appends one Template object to a caller's list
 * for each top-level Template element under the root. The static Read opens the file, checks the
 * root element, then walks the sibling Template elements. For each one it calls the private
 * instance Read, which copies the element's attributes into fields and recurses into nested
 * Template elements to build the dependent-template tree. Every object created this way shares the
 * same AppWorkspace and records the source filename, and the properties expose the parsed values
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace RenriLix.Data
{
    public class Template
    {
        private string mFilename;
        private string mName;
        private string mDataId;
        private bool mIsGroup;
        /// <summary>
        /// Stays null when the element has no nested Template children; it is never set to an empty
        /// array.
        /// </summary>
        private Template[] mDependentTemplates;
        public readonly AppWorkspace Workspace;

        private string mDescription = "";
        /// <summary>
        /// Default kept when the Class attribute is absent.
        /// </summary>
        private string mClass = "General Types";
        private string mCreator = "";
        private string mRemarks = "";
        private string mPurpose = "";

        public Template(AppWorkspace Workspace)
        {
            this.Workspace = Workspace;
        }

        /// <summary>
        /// Must be called with the reader on a Template element's start tag, because the attribute
        /// moves and the descendant search both work relative to that element.
        /// </summary>
        private void Read(XmlReader Reader, string Filename)
        {
            mFilename = Filename;

            // Name is the only required attribute; every other attribute keeps its field default
            // when missing.
            if (!Reader.MoveToAttribute("Name"))
            {
                throw new Exception("Required attribute Name is missing");
            }
            mName = Reader.Value;
            if (Reader.MoveToAttribute("Description"))
            {
                mDescription = Reader.Value;
            }
            if (Reader.MoveToAttribute("Class"))
            {
                mClass = Reader.Value;
            }
            if (Reader.MoveToAttribute("Creator"))
            {
                mCreator = Reader.Value;
            }
            if (Reader.MoveToAttribute("Remarks"))
            {
                mRemarks = Reader.Value;
            }
            if (Reader.MoveToAttribute("Purpose"))
            {
                mPurpose = Reader.Value;
            }
            if (Reader.MoveToAttribute("DataId"))
            {
                mDataId = Reader.Value;
            }

            // A value that bool.Parse rejects, such as "yes", is swallowed, so mIsGroup keeps its
            // default of false.
            if (Reader.MoveToAttribute("IsGroup"))
            {
                try
                {
                    mIsGroup = bool.Parse(Reader.Value);
                }
                catch
                {
                }
            }

            // Moves back from the last attribute visited to the element node, so that the
            // descendant search below starts from this element's children.
            Reader.MoveToElement();
            // Each nested Template is read recursively, so a child's own subtree is consumed
            // before the loop looks for the child's next sibling.
            if (Reader.ReadToDescendant("Template"))
            {
                List<Template> Dependents = new List<Template>(1);
                do
                {
                    Template T = new Template(Workspace);
                    T.Read(Reader, Filename);
                    Dependents.Add(T);
                }
                while (Reader.ReadToNextSibling("Template"));
                mDependentTemplates = Dependents.ToArray();
            }
        }

        /// <summary>
        /// Adds to the caller's list rather than replacing it, and adds nothing if the file has no
        /// element or no Template element under the root.
        /// </summary>
        public static void Read(string Filename, AppWorkspace Workspace, List<Template> Templates)
        {
            using (FileStream Stream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
            {
                XmlReaderSettings Settings = new XmlReaderSettings();
                Settings.IgnoreComments = true;
                Settings.IgnoreProcessingInstructions = true;
                Settings.IgnoreWhitespace = true;
                // The outer using on Stream closes the file, so the reader leaves the stream open.
                Settings.CloseInput = false;
                using (XmlReader Reader = XmlReader.Create(Stream, Settings))
                {
                    // Skips the declaration and any other leading nodes until the first element; a
                    // file with no element returns without error.
                    while (Reader.NodeType != XmlNodeType.Element)
                    {
                        if (!Reader.Read())
                        {
                            return;
                        }
                    }
                    // The lowercase comparison accepts any casing of the root name, for example
                    // "renrilix" or "RENRILIX".
                    if (Reader.Name.ToLower() != "renrilix")
                    {
                        throw new Exception("The XML appears to be in an incorrect format:  The top level element must be RenriLix.");
                    }
                    if (!Reader.ReadToDescendant("Template"))
                    {
                        return;
                    }
                    do
                    {
                        Template T = new Template(Workspace);
                        T.Read(Reader, Filename);
                        Templates.Add(T);
                    }
                    while (Reader.ReadToNextSibling("Template"));
                }
            }
        }

        public string Filename
        {
            get { return mFilename; }
        }

        public string Description
        {
            get { return mDescription; }
        }

        public string Class
        {
            get { return mClass; }
        }

        public string Creator
        {
            get { return mCreator; }
        }

        public string Remarks
        {
            get { return mRemarks; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Purpose
        {
            get { return mPurpose; }
        }

        public bool IsGroup
        {
            get { return mIsGroup; }
        }

        public string DataId
        {
            get { return mDataId; }
        }

        public Template[] DependentTemplates
        {
            get { return mDependentTemplates; }
        }

        /// <summary>
        /// Returns an empty string for a template whose Name was never set, for example one
        /// constructed but not read.
        /// </summary>
        public override string ToString()
        {
            if (mName != null)
            {
                return mName;
            }
            return "";
        }
    }
}
