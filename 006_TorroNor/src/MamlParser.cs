/*
 * Turns a MAML help topic XML file into WPF controls inside a MamlWindow. The constructor calls
 * setPath to find and load the topic file, then builds dictionaryTable, which says which child
 * element names each parent element ID accepts. parseMAML walks the document recursively from the
 * root element, looks up each node's name in its parent's dictionary, and calls addControl to
 * create or update paragraphs, accordions, tables, lists and checkboxes. Those steps share state
 * through fields such as currentPara, currentTable, currentList, currentExpander, the row and
 * column counters and inExpander, so nodes must be visited in document order. Link controls route
 * clicks to link_RequestNavigate, which opens help pages, web URLs, other topics through
 * loadNewFile, or external programs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Windows;
using HelpPane;
using TorroNor.Controls;
using HP.SupportFramework.Common;
using AppProperties = HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Utilities;

namespace TorroNor
{
    /// <summary>
    /// One parser is created per displayed topic. When loadNewFile navigates away, the old parser
    /// is pushed onto the static contentList.
    /// </summary>
    class MamlParser
    {
        /// <summary>
        /// Value of the "resourcename" entry in mamlArgs, passed to every MAMLCheckbox built. It
        /// stays "" when no such argument is given and keeps its last value across calls.
        /// </summary>
        private string callingRes = "";
        /// <summary>
        /// Lowercased value of a chkBox node's first attribute when that attribute is named
        /// settingname. parseMAML sets it before addControl runs, getCheckboxControl reads it, and
        /// it is reset to "" after each checkbox is built.
        /// </summary>
        private string settingName = "";

        //TABLE VALUES
        private int currentTableRow = -1;
        /// <summary>
        /// Both table counters start at -1 and are incremented before use, so the first row and
        /// first cell land at grid index 0. ROWID resets the column counter to -1 for each new row.
        /// </summary>
        private int currentTableColumn = -1;
        /// <summary>
        /// Last grid row used in currentList. Each LISTID resets it to -1, and each list paragraph
        /// increments it before placing its controls.
        /// </summary>
        private int currentListRow = -1;

        //CONTENT CACHE
        public static List<MamlParser> contentList = new List<MamlParser>();
        
        //Converter funtions
        csSettings SFSettings = new csSettings();

        //XML File Loader
        XmlDocument docToParse = new XmlDocument();

        //NODE ID
        private const int ROOTID = 0;
        /// <summary>
        /// Element IDs. They serve as keys of dictionaryTable and as the case labels in addControl.
        /// An ID with no dictionary of its own, such as TITLEID or SUMMARYID, accepts only text and
        /// param children; any other child element makes parseMAML return false.
        /// </summary>
        private const int FAQID = 1;
        private const int PROCEDURALID = 2;
        private const int TITLEID = 3;
        private const int INTRODUCTIONID = 4;
        private const int FAQDIVID = 5;
        private const int RELATEDLINKSID = 6;
        private const int FAQENTRYID = 7;
        private const int ALERTSETID = 8;
        private const int PARAID = 9;
        private const int NAVIGATIONLINKID = 10;
        private const int QUESTIONID = 11;
        private const int ANSWERID = 12;
        private const int ALERTID = 13;
        private const int SHELLEXECUTELINKID = 14;
        private const int UIID = 15;
        private const int EMBEDOBJECTID = 16;
        private const int GLOSSARYENTRYLINKID = 17;
        private const int USERINPUTID = 18;
        private const int LISTID = 19;
        private const int PROCEDUREID = 20;
        private const int TABLEID = 21;
        private const int STEPID = 22;
        private const int LISTITEMID = 23;
        private const int TABLEHEADERID = 24;
        private const int TABLEFOOTERID = 25;
        private const int ROWID = 26;
        private const int HEADERENTRYID = 27;
        private const int FOOTERENTRYID = 28;
        private const int ENTRYID = 29;
        private const int CONTENTID = 30;
        private const int ALERTINLINEID = 31;
        private const int SUMMARYID = 32;
        private const int TUTORIALID = 33;
        private const int SECTIONSID = 34;
        private const int SECTIONID = 35;
        private const int NEWTERMID = 36;
        private const int CHKBOXDIVID = 37;
        private const int CHKBOXID = 38;
        private const int ITALICID = 39;

        //Coontroller Variables
        XmlNamespaceManager nm;
        /// <summary>
        /// Running number for procedure steps and ordered list items. It is reset to 0 by
        /// PROCEDUREID and by an ordered LISTID.
        /// </summary>
        int stepIndex = 0;
        /// <summary>
        /// Set by LISTID from the list's class attribute. It chooses a numbered marker or a bullet
        /// for each new list item.
        /// </summary>
        bool orderedList = false;
        /// <summary>
        /// True while the children of a faqEntry are being parsed. Paragraphs, titles, lists and
        /// tables then go into currentExpander's answer panel instead of the window.
        /// </summary>
        bool inExpander = false;
        /// <summary>
        /// Set for each faqEntry from its expandCollapse attribute. It is read by
        /// getExpanderControl and by the FAQENTRYID case.
        /// </summary>
        bool expand = false;
        /// <summary>
        /// listItemNum counts the listItem nodes seen in the current list. currentlistItem is the
        /// item whose marker row has already been drawn. When the two differ, the next para starts
        /// a new item with a marker; when they are equal, further paras get rows without a marker.
        /// </summary>
        int listItemNum = 0;
        int currentlistItem = 0;

        //ARGS VARAIBLES
        int argIndexer = 0;
        /// <summary>
        /// Strings of the form name=value. Param placeholders and the resourcename checkbox
        /// argument match when the text before the first '=' equals the wanted name, compared
        /// case-insensitively. The value used is the second '='-separated part.
        /// </summary>
        private string[] mamlArgs;

        //MAML DICTONARIES - Maps each possible element of a MAML file 
        //to its index in the dictionary table.
        private Dictionary<string, int> rootDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Per-parent lists of allowed child element names. Dictionary uses ordinal string
        /// comparison by default, so element names must match case exactly.
        /// </summary>
        private Dictionary<string, int> faqDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> proceduralDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> introductionDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> faqDivDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> relatedLinksDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> faqEntryDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> alertSetDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> paraDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> questionDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> answerDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> procedureDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> listDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> listItemDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> tableDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> tableHeaderDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> tableFooterDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> rowDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> entryDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> headerEntryDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> footerEntryDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> contentDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> stepDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> alertDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> tutorialDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> sectionsDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> sectionDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> chkboxDictionary = new Dictionary<string, int>();
        private Dictionary<string, int> chkboxdivDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Maps a parent element ID to the dictionary of child names allowed under it. parseMAML
        /// selects the dictionary with the parent's ID, then gets the child's ID from the child's
        /// name.
        /// </summary>
        private Dictionary<int, Dictionary<string, int>> dictionaryTable = new Dictionary<int, Dictionary<string, int>>();

        //CONTROLS
        MAMLAccordion currentExpander;
        /// <summary>
        /// Paragraph being filled. Most PARAID branches add it to a panel and then replace it with
        /// a new control, so the next paragraph never reuses an element that is already parented.
        /// </summary>
        MAMLPara currentPara;
        /// <summary>
        /// Table whose grid receives rows and cells. It is replaced at every table element.
        /// </summary>
        MAMLTable currentTable;
        /// <summary>
        /// A list is drawn as a two-column MAMLTable grid: a marker column and a text column.
        /// </summary>
        MAMLTable currentList;
        /// <summary>
        /// Checkbox whose Content is set by the next para under a chkBox element.
        /// </summary>
        MAMLCheckbox currentChkBox;

        //OTHER
        public string _topicID;
        /// <summary>
        /// Set by loadNewFile to the document that was displayed before navigating, read from
        /// application properties.
        /// </summary>
        public XmlDocument xmlDoc;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="topicID"></param>
        public MamlParser(string topicID, string pathOverride, string[] mamlArgs)
        {
            // setPath loads the XML immediately, so an exception from XmlDocument.Load propagates
            // out of the constructor.
            this.mamlArgs = mamlArgs;
            setPath(topicID, pathOverride);
            
            //BUILD DICTIONARY TABLE
            dictionaryTable.Add(ROOTID, rootDictionary);
            // Dictionary.Add throws on a duplicate key, so each ID may be registered once here,
            // and each child name once per parent dictionary.
            dictionaryTable.Add(FAQID, faqDictionary);
            dictionaryTable.Add(INTRODUCTIONID, introductionDictionary);
            dictionaryTable.Add(FAQDIVID, faqDivDictionary);
            dictionaryTable.Add(RELATEDLINKSID, relatedLinksDictionary);
            dictionaryTable.Add(FAQENTRYID, faqEntryDictionary);
            dictionaryTable.Add(ALERTSETID, alertSetDictionary);
            dictionaryTable.Add(PARAID, paraDictionary);
            dictionaryTable.Add(QUESTIONID, questionDictionary);
            dictionaryTable.Add(ANSWERID, answerDictionary);
            dictionaryTable.Add(PROCEDUREID, procedureDictionary);
            dictionaryTable.Add(LISTID, listDictionary);
            dictionaryTable.Add(LISTITEMID, listItemDictionary);
            dictionaryTable.Add(TABLEID, tableDictionary);
            dictionaryTable.Add(TABLEHEADERID, tableHeaderDictionary);
            dictionaryTable.Add(TABLEFOOTERID, tableFooterDictionary);
            dictionaryTable.Add(ROWID, rowDictionary);
            dictionaryTable.Add(ENTRYID, entryDictionary);
            dictionaryTable.Add(HEADERENTRYID, headerEntryDictionary);
            dictionaryTable.Add(FOOTERENTRYID, footerEntryDictionary);
            dictionaryTable.Add(PROCEDURALID, proceduralDictionary);
            dictionaryTable.Add(CONTENTID, contentDictionary);
            dictionaryTable.Add(STEPID, stepDictionary);
            dictionaryTable.Add(ALERTID, alertDictionary);
            dictionaryTable.Add(TUTORIALID, tutorialDictionary);
            dictionaryTable.Add(SECTIONSID, sectionsDictionary);
            dictionaryTable.Add(SECTIONID, sectionDictionary);
            dictionaryTable.Add(CHKBOXDIVID, chkboxdivDictionary);
            dictionaryTable.Add(CHKBOXID, chkboxDictionary);

            //NODES (CHILD)
            rootDictionary.Add("faq", FAQID);
            rootDictionary.Add("procedural", PROCEDURALID);
            rootDictionary.Add("tutorial", TUTORIALID);
            // Children accepted directly under a faq root. para is not among them, so a para
            // placed directly under faq stops parsing.
            faqDictionary.Add("title", TITLEID);
            faqDictionary.Add("introduction", INTRODUCTIONID);
            faqDictionary.Add("faqDiv", FAQDIVID);
            faqDictionary.Add("relatedLinks", RELATEDLINKSID);
            faqDictionary.Add("faqEntry", FAQENTRYID);
            faqDictionary.Add("alertSet", ALERTSETID);
            faqDictionary.Add("chkBoxDiv", CHKBOXDIVID);

            proceduralDictionary.Add("title", TITLEID);
            proceduralDictionary.Add("content", CONTENTID);

            tutorialDictionary.Add("title", TITLEID);
            tutorialDictionary.Add("introduction", INTRODUCTIONID);
            tutorialDictionary.Add("content", CONTENTID);

            // content and introduction accept the same elements, except that introduction has no
            // table.
            contentDictionary.Add("para", PARAID);
            contentDictionary.Add("alertSet", ALERTSETID);
            contentDictionary.Add("list", LISTID);
            contentDictionary.Add("table", TABLEID);
            contentDictionary.Add("procedure", PROCEDUREID);
            contentDictionary.Add("sections", SECTIONSID);

            introductionDictionary.Add("para", PARAID);
            introductionDictionary.Add("alertSet", ALERTSETID);
            introductionDictionary.Add("list", LISTID);
            introductionDictionary.Add("procedure", PROCEDUREID);
            introductionDictionary.Add("sections", SECTIONSID);

            // A faqDiv groups entries; FAQDIVID itself only adds a spacer paragraph.
            faqDivDictionary.Add("title", TITLEID);
            faqDivDictionary.Add("faqEntry", FAQENTRYID);
            faqDivDictionary.Add("alertSet", ALERTSETID);
            faqDivDictionary.Add("introduction", INTRODUCTIONID);

            relatedLinksDictionary.Add("navigationLink", NAVIGATIONLINKID);
            relatedLinksDictionary.Add("title", TITLEID);

            // question and answer paras become the accordion's header and body in addControl.
            faqEntryDictionary.Add("question", QUESTIONID);
            faqEntryDictionary.Add("answer", ANSWERID);
            faqEntryDictionary.Add("alertSet", ALERTSETID);

            chkboxdivDictionary.Add("chkBox", CHKBOXID);
            chkboxdivDictionary.Add("title", TITLEID);

            // The only child of chkBox is para, whose flattened text becomes the checkbox label.
            chkboxDictionary.Add("para", PARAID);

            alertSetDictionary.Add("title", TITLEID);
            alertSetDictionary.Add("alert", ALERTID);

            // Inline elements of a para. They are rendered by parseInlines, because parseMAML does
            // not descend into para nodes.
            paraDictionary.Add("navigationLink", NAVIGATIONLINKID);
            paraDictionary.Add("shellExecuteLink", SHELLEXECUTELINKID);
            paraDictionary.Add("ui", UIID);
            paraDictionary.Add("italic", ITALICID);
            paraDictionary.Add("embedObject", EMBEDOBJECTID);
            paraDictionary.Add("glossaryEntryLink", GLOSSARYENTRYLINKID);
            paraDictionary.Add("userInput", USERINPUTID);
            paraDictionary.Add("alertInline", ALERTINLINEID);
            paraDictionary.Add("newTerm", NEWTERMID);

            questionDictionary.Add("para", PARAID);
            questionDictionary.Add("list", LISTID);

            answerDictionary.Add("para", PARAID);
            answerDictionary.Add("list", LISTID);
            answerDictionary.Add("alertSet", ALERTSETID);
            answerDictionary.Add("procedure", PROCEDUREID);
            answerDictionary.Add("table", TABLEID);

            // Each step numbers itself through stepIndex; procedure resets that number.
            procedureDictionary.Add("step", STEPID);
            procedureDictionary.Add("introduction", INTRODUCTIONID);
            procedureDictionary.Add("alertSet", ALERTSETID);
            procedureDictionary.Add("title", TITLEID);
            procedureDictionary.Add("content", CONTENTID);

            sectionsDictionary.Add("section", SECTIONID);

            sectionDictionary.Add("introduction", INTRODUCTIONID);
            sectionDictionary.Add("alertSet", ALERTSETID);
            sectionDictionary.Add("title", TITLEID);
            sectionDictionary.Add("para", PARAID);
            sectionDictionary.Add("table", TABLEID);
            sectionDictionary.Add("list", LISTID);
            sectionDictionary.Add("relatedLinks", RELATEDLINKSID);
            sectionDictionary.Add("procedure", PROCEDUREID);

            // listItem is the only child a list accepts. Each one increments listItemNum in
            // addControl.
            listDictionary.Add("listItem", LISTITEMID);

            listItemDictionary.Add("para", PARAID);
            listItemDictionary.Add("alertSet", ALERTSETID);
            listItemDictionary.Add("table", TABLEID);
            listItemDictionary.Add("procedure", PROCEDUREID);
            listItemDictionary.Add("list", LISTID);

            // summary gets an ID but has no addControl case, so it renders nothing. A table title
            // is drawn as a centered row above the data rows.
            tableDictionary.Add("row", ROWID);
            tableDictionary.Add("tableHeader", TABLEHEADERID);
            tableDictionary.Add("tableFooter", TABLEFOOTERID);
            tableDictionary.Add("summary", SUMMARYID);
            tableDictionary.Add("title", TITLEID);

            tableHeaderDictionary.Add("row", ROWID);

            tableFooterDictionary.Add("row", ROWID);

            // Each of these cell kinds adds a column and advances currentTableColumn.
            rowDictionary.Add("entry", ENTRYID);
            rowDictionary.Add("headerEntry", HEADERENTRYID);
            rowDictionary.Add("footerEntry", FOOTERENTRYID);

            entryDictionary.Add("para", PARAID);
            entryDictionary.Add("alertSet", ALERTSETID);
            entryDictionary.Add("list", LISTID);
            entryDictionary.Add("table", TABLEID);
            entryDictionary.Add("procedure", PROCEDUREID);

            footerEntryDictionary.Add("para", PARAID);
            footerEntryDictionary.Add("alertSet", ALERTSETID);
            footerEntryDictionary.Add("list", LISTID);
            footerEntryDictionary.Add("table", TABLEID);
            footerEntryDictionary.Add("procedure", PROCEDUREID);

            headerEntryDictionary.Add("para", PARAID);
            headerEntryDictionary.Add("alertSet", ALERTSETID);
            headerEntryDictionary.Add("list", LISTID);
            headerEntryDictionary.Add("table", TABLEID);
            headerEntryDictionary.Add("procedure", PROCEDUREID);

            // A step's para is appended to the numbered paragraph that STEPID starts.
            stepDictionary.Add("para", PARAID);
            stepDictionary.Add("alertSet", ALERTSETID);
            stepDictionary.Add("list", LISTID);

            alertDictionary.Add("para", PARAID);
            alertDictionary.Add("procedure", PROCEDUREID);
            alertDictionary.Add("list", LISTID);
            
        }

        /// <summary>
        /// Loads given XML file based on topicId.
        /// </summary>
        /// <param name="topicID"></param>
        private void setPath(string topicID, string pathOverride)
        {
            // The topic ID is stored before ".xml" is appended, so the application property and
            // _topicID keep the caller's form.
            Application.Current.Properties["topicID"] = topicID;
            _topicID = topicID;

            // The UI language names the localized subfolder that is searched for the topic.
            string language = AppProperties.SupportAssistantCommon.UILanguage;

            // Default location is the main app path plus "Solutions\<language>\".
            string path = SFSettings.getMainAppPath()+"Solutions\\"+language+"\\";
            Application.Current.Properties["currentPath"] = SFSettings.getMainAppPath()+"Solutions\\";
            
            // For example, "setup" becomes "setup.xml". The test is case-sensitive, so "setup.XML"
            // becomes "setup.XML.xml".
            if (topicID.EndsWith(".xml") == false)
            {
                topicID += ".xml";
            }

            //Allows for content different than general xml content
            if(pathOverride != "")
            {
                // currentPath keeps the raw override, recorded before normalization. nav: links
                // that name no folder reuse it.
                Application.Current.Properties["currentPath"] = pathOverride;
                if(pathOverride.EndsWith("\\") == false)
                {
                    // A trailing double quote is replaced by a backslash, so `Content"` becomes
                    // `Content\`. Any other path without a trailing backslash just gets one
                    // appended.
                    if(pathOverride.EndsWith("\"") == true)
                    {
                        pathOverride = pathOverride.Substring(0,pathOverride.Length-1);
                        pathOverride += "\\";
                    }
                    else
                    {
                        pathOverride += "\\";
                    }
                }

                //if lang folder exists look there
                if (File.Exists(pathOverride+language+"\\" +topicID))
                {
                    // A language subfolder inside the override is preferred over the override
                    // root.
                    path = pathOverride+language+"\\"+topicID;
                }
                else if (File.Exists(pathOverride+topicID))
                {
                    path = pathOverride+topicID;
                }
            }
            else
            {
                path = path+topicID;
            }

            // If no candidate exists, File.Exists is false. That also covers the override case
            // where path still names only the language folder, since File.Exists returns false for
            // directories. The FileFound flag is then cleared and a no-content topic from the
            // app's content folder is loaded instead.
            if(File.Exists(path) == false)
            {
                csSettings.FileFound = false;
                path = SFSettings.getAppPath() + "\\content\\" + language + "\\HPSA_no_content.xml";
            }

            FileInfo fi = new FileInfo(path);

            // FileInfo turns a relative path into an absolute one before loading.
            path = fi.FullName;

            docToParse.Load(path);

            // The link and image helpers query MAML elements with the "df:" prefix through this
            // manager. parseMAML compares plain node names, which carry no prefix when the
            // namespace is the default one.
            nm = new XmlNamespaceManager(docToParse.NameTable);
            nm.AddNamespace("df", "http://schemas.microsoft.com/maml/2004/10");

            // Publishes the loaded document. loadNewFile reads it back after constructing a new
            // parser.
            Application.Current.Properties["xmlDoc"] = docToParse;
           
        }

        /// <summary>
        /// Recursive function to parse out all child para nodes.
        /// </summary>
        /// <param name="parentIndex"></param>
        /// <param name="window"></param>
        public bool parseMAML(int parentIndex, MamlWindow window, XmlNode currentNode)
        {
            // parentIndex -1 marks the call for the document root. The window content is cleared
            // and both expand/collapse links are hidden; FAQENTRYID shows one again later.
            if (parentIndex == -1)
            {
                window.MAMLContent.Children.Clear();
                window.lnkExpand.Visibility = Visibility.Hidden;
                window.lnkCollapse.Visibility = Visibility.Hidden;
            }

            string nodeName = currentNode.Name;

            // A sidebar and its whole subtree are skipped, but this still counts as success.
            if (nodeName == "sidebar")
            {
                return true;
            }

            int nodeIndex;
            Dictionary<string, int> relevantDictionary;
            bool parentFound = true;
            bool success = true;

            if (parentIndex == -1)
            {
                // At the root only faq, procedural or tutorial are accepted. Any other root name
                // returns false and nothing is rendered.
                relevantDictionary = rootDictionary;
            }
            else
            {
                // Whitespace and text between structural elements are ignored. Text inside paras
                // and titles is read through InnerText or parseInlines instead.
                if (nodeName == "#text")
                {
                    return true;
                }
                // A parent ID with no dictionary, for example TITLEID, cannot accept element
                // children. The false result bubbles up through every caller and aborts the rest
                // of the walk; controls already added stay on screen.
                parentFound = dictionaryTable.TryGetValue(parentIndex, out relevantDictionary);
                if (parentFound == false)
                {
                    return false;
                }
            }
            // The child name must be listed for this parent. For example, a para directly under
            // faq has no entry in faqDictionary, so parsing stops here.
            parentFound = relevantDictionary.TryGetValue(nodeName, out nodeIndex);
            if (parentFound == false)
            {
                return false;
            }

            // Only the first attribute is checked. expandCollapse="Expand" in any letter case sets
            // expand. This must happen before addControl, because the FAQENTRYID case and
            // getExpanderControl read it.
            if (nodeName == "faqEntry")
            {
                expand = false;
                if (currentNode.Attributes.Item(0) != null)
                {
                    if (currentNode.Attributes.Item(0).Name.ToLower() == "expandcollapse")
                    {
                        if (currentNode.Attributes.Item(0).Value.ToLower() == "expand")
                        {
                            expand = true;
                        }
                    }
                }
            }

            // settingName is captured before addControl builds the checkbox that consumes it.
            if (nodeName == "chkBox")
            {
                if(currentNode.Attributes.Item(0) != null)
                {
                    if(currentNode.Attributes.Item(0).Name.ToLower() == "settingname")
                    {
                         settingName = currentNode.Attributes.Item(0).Value.ToLower();
                    }
                }
            }
            

            
            addControl(nodeIndex,window,currentNode);

            if (nodeName == "faqEntry")
            {
                // Set after addControl, so the accordion itself goes into the window while its
                // descendants go into the accordion.
                inExpander = true;
            }
            // para and link nodes are leaves of this walk; their contents are rendered by
            // parseInlines or by the link builders.
            if (nodeName != "para"
                && nodeName != "navigationLink"
                && nodeName != "shellExecuteLink")
            {
                XmlNodeList allChildNodes = currentNode.ChildNodes;
                foreach (XmlNode node in allChildNodes)
                {
                    // Child elements whose names contain "param" are skipped here. When one is
                    // skipped, success keeps the previous child's value.
                    if (node.Name.Contains("param") == false)
                    {
                        success = parseMAML(nodeIndex, window, node);
                    }
                    // The first failing child stops the remaining siblings and all ancestors.
                    if (success == false)
                    {
                        return false;
                    }
                }
            }

            if (nodeName == "faqEntry")
            {
                // Cleared once the entry's subtree is done, so later content goes back to the
                // window.
                inExpander = false;
            }

            return true;
        }

        /// <summary>
        /// Given a node, this function builds the proper controls.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="mw"></param>
        /// <param name="data"></param>
        public void addControl(int index, MamlWindow mw, XmlNode data)
        {
            // Elements without a case here, such as faq, content, sections, alertSet, question,
            // answer, tableHeader or summary, create no control themselves; only their children
            // do.
            switch (index) 
            {
                case PARAID:
                    // currentPara may still hold a step's "n. " prefix from STEPID. The step's
                    // para then appends its inlines to that prefix before being added.
                    if (currentPara == null)
                    {
                        currentPara = getParaControl();
                    }
                    if (data.ParentNode.Name == "question")
                    {
                        // The question's full text, with inline formatting dropped, becomes the
                        // accordion header. With several paras in one question, the last one wins.
                        currentExpander.MAMLExpander.Header = trim(data.InnerText);
                    }
                    else if (data.ParentNode.Name == "answer")
                    {
                        currentPara = parseInlines(currentPara, data);
                        currentExpander.MAMLAnswer.Children.Add(currentPara);
                        currentPara = getParaControl();
                    }
                    else if (data.ParentNode.Name == "chkBox")
                    {
                        // The checkbox label takes the para's plain text.
                        currentChkBox.MAMLCheckBox.Content = trim(data.InnerText);
                    }
                    else if (data.ParentNode.Name == "entry")
                    {
                        // A cell paragraph is placed at the row and column that ROWID and ENTRYID
                        // have just advanced to. A separate control is used, so currentPara is
                        // left untouched.
                        MAMLPara para = getParaControl();
                        para = parseInlines(para, data);
                        StackPanel wrapper = new StackPanel();
                        wrapper.Children.Add(para);
                        wrapper.Margin = new Thickness(10,0,0,0);
                        Grid.SetRow(wrapper, currentTableRow);
                        Grid.SetColumn(wrapper, currentTableColumn);
                        currentTable.MAMLGrid.Children.Add(wrapper);
                    }
                    else if (data.ParentNode.Name == "headerEntry" || data.ParentNode.Name == "footerEntry")
                    {
                        // Header and footer cells are drawn as a bold title paragraph followed by
                        // an empty spacer paragraph.
                        MAMLPara para = getTitleControl(data.InnerText);
                        StackPanel wrapper = new StackPanel();
                        wrapper.Children.Add(para);
                        wrapper.Children.Add(getParaControl());
                        Grid.SetRow(wrapper, currentTableRow);
                        Grid.SetColumn(wrapper, currentTableColumn);
                        currentTable.MAMLGrid.Children.Add(wrapper);
                    }
                    else if (data.ParentNode.Name == "listItem" && listItemNum != currentlistItem)
                    {
                        // The first para of a new listItem records that item, adds a star-height
                        // grid row, puts the marker in column 0 and the text in column 1. For an
                        // ordered list of two items, the markers come out as "1. " and "2. ".
                        currentlistItem = listItemNum;
                        RowDefinition rowDef = new RowDefinition();
                        rowDef.Height = new GridLength(1, GridUnitType.Star);
                        currentList.MAMLGrid.RowDefinitions.Add(rowDef);
                        currentListRow++;
                        StackPanel wrapper = new StackPanel();
                        Grid.SetRow(wrapper, currentListRow);
                        Grid.SetColumn(wrapper, 0);
                        wrapper.Margin = new Thickness(20, 4, 0, 0);
                        if (orderedList == true)
                        {
                            // stepIndex is shared with procedures; LISTID resets it for ordered
                            // lists.
                            stepIndex++;
                            currentPara = getParaControl();
                            currentPara.paraText.Inlines.Add(new Run(stepIndex + ". "));
                        }
                        else
                        {
                            currentPara = getParaControl();
                            currentPara.paraText.Inlines.Add(new Run("• "));
                        }
                        wrapper.Children.Add(currentPara);


                        MAMLPara para = parseInlines(getParaControl(), data);
                        // List text is drawn at font size 14.
                        para.paraText.FontSize = 14;
                        StackPanel wrapper2 = new StackPanel();
                        wrapper2.Margin = new Thickness(0,5,0,0);
                        Grid.SetRow(wrapper2, currentListRow);
                        Grid.SetColumn(wrapper2, 1);
                        wrapper2.Children.Add(para);

                        currentList.MAMLGrid.Children.Add(wrapper);
                        currentList.MAMLGrid.Children.Add(wrapper2);
                        currentPara = getParaControl();
                    }
                    else if (data.ParentNode.Name == "listItem" && currentlistItem == listItemNum && currentlistItem != 0)
                    {
                        // Further paras of the same listItem each get a new row in the text column
                        // only, with no marker. The currentlistItem != 0 test means an item has
                        // already been started.
                        RowDefinition rowDef = new RowDefinition();
                        rowDef.Height = new GridLength(1, GridUnitType.Star);
                        currentList.MAMLGrid.RowDefinitions.Add(rowDef);
                        currentListRow++;
                        
                        MAMLPara para = parseInlines(getParaControl(), data);
                        para.paraText.FontSize = 14;
                        StackPanel wrapper2 = new StackPanel();
                        wrapper2.Margin = new Thickness(0, 5, 0, 0);
                        Grid.SetRow(wrapper2, currentListRow);
                        Grid.SetColumn(wrapper2, 1);
                        wrapper2.Children.Add(para);
                        currentList.MAMLGrid.Children.Add(wrapper2);
                        currentPara = getParaControl();
                    }
                    else if (inExpander)
                    {
                        // Paras under other parents, such as alert or step, that fall inside a
                        // faqEntry go into the accordion's answer panel.
                        currentPara = parseInlines(currentPara, data);
                        currentExpander.MAMLAnswer.Children.Add(currentPara);
                        currentPara = getParaControl();
                    }
                    else
                    {
                        currentPara = parseInlines(currentPara, data);
                        // Default case: the paragraph is appended directly to the window content.
                        mw.MAMLContent.Children.Add(currentPara);
                        currentPara = getParaControl();
                    }
                    break;
                case TITLEID:
                    // A title directly under the root element sets the window heading.
                    if (data.ParentNode.Name == "procedural" || data.ParentNode.Name == "faq" || data.ParentNode.Name == "tutorial")
                    {
                        bool argFound = false;
                        // For a title whose inner XML starts with a param element, the name is the
                        // first space-separated token minus its first seven characters. For
                        // example, "<param_AppName" gives "AppName". A matching mamlArgs value
                        // replaces the heading; when several match, the last one wins.
                        if (data.InnerXml.StartsWith("<param"))
                        {
                            string text = data.InnerXml.Split(' ')[0];
                            int paramLength = text.Length - 7;
                            string param = text.Substring(7, paramLength);

                            if (mamlArgs.Length > 0)
                            {
                                foreach (string item in mamlArgs)
                                {
                                    if (item.Split('=')[0].ToLower() == param.ToLower())
                                    {
                                        string[] split = item.Split('=');
                                        mw.ucAppName.Text = split[1];
                                        argFound = true;
                                    }
                                }
                            }                                       
                        }
                        // When no argument matched, the title's trimmed text is used. For a param
                        // element, that is the element's own text content.
                        if (argFound == false)
                        {
                            mw.ucAppName.Text = trim(data.InnerText);
                        }
                    }
                    else if (data.ParentNode.Name == "table")
                    {
                        // A table title takes a row and a column of its own. The title spans 10
                        // columns and is centered, and it pushes the data rows down by one.
                        RowDefinition rowDef = new RowDefinition();
                        rowDef.Height = GridLength.Auto;
                        currentTable.MAMLGrid.RowDefinitions.Add(rowDef);
                        currentTableRow++;

                        ColumnDefinition columnDef = new ColumnDefinition();
                        columnDef.Width = GridLength.Auto;
                        currentTable.MAMLGrid.ColumnDefinitions.Add(columnDef);
                        currentTableColumn++;

                        StackPanel wrapper = new StackPanel();
                        wrapper.Children.Add(getTitleControl(trim(data.InnerText)));
                        wrapper.HorizontalAlignment = HorizontalAlignment.Center;
                        Grid.SetColumn(wrapper, currentTableColumn);
                        Grid.SetRow(wrapper, currentTableRow);
                        Grid.SetColumnSpan(wrapper, 10);
                        currentTable.MAMLGrid.Children.Add(wrapper);
                    }
                    else
                    {
                        // The same param substitution as for root titles. An empty result adds
                        // nothing.
                        string text = "";
                        if (data.InnerXml.StartsWith("<param"))
                        {
                            
                            string text2 = data.InnerXml.Split(' ')[0];
                            int paramLength = text2.Length - 7;
                            string param = text2.Substring(7, paramLength);
                            if (mamlArgs.Length > 0)
                            {
                                foreach (string item in mamlArgs)
                                {
                                    if (item.Split('=')[0].ToLower() == param.ToLower())
                                    {
                                        string[] split = item.Split('=');
                                        text = split[1];
                                    }
                                }
                            }
                        }  
                        if(text == "")
                        {
                            text = trim(data.InnerText);
                        }
                        if (text != null && text != "")
                        {
                            // Inside an accordion the title gets a spacer before it; in the window
                            // it gets spacers before and after.
                            if (inExpander)
                            {
                                currentExpander.MAMLAnswer.Children.Add(getParaControl());
                                currentExpander.MAMLAnswer.Children.Add(getTitleControl(text));
                            }
                            else
                            {
                                mw.MAMLContent.Children.Add(getParaControl());
                                mw.MAMLContent.Children.Add(getTitleControl(text));
                                mw.MAMLContent.Children.Add(getParaControl());
                            }
                        }
                    }
                    break;
                case PROCEDUREID:
                    // Resets numbering, so each procedure's steps start at 1.
                    stepIndex = 0;
                    break;

                case FAQENTRYID:
                    // The accordion is always added to the window itself. An expanded entry shows
                    // the collapse link and a collapsed one shows the expand link, so a topic
                    // mixing both shows both links.
                    currentExpander = getExpanderControl();
                    if(expand == true)
                    {
                        mw.lnkCollapse.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        mw.lnkExpand.Visibility = Visibility.Visible;
                    }
                    mw.MAMLContent.Children.Add(currentExpander);
                    break;

                case LISTITEMID:
                    // Incremented before the item's paras are parsed, so its first para sees
                    // listItemNum != currentlistItem and draws a marker.
                    listItemNum++;
                    break;
                case LISTID:
                    // Starts a new list grid with an auto-width marker column and a star-width
                    // text column, and resets the row and item counters.
                    currentList = new MAMLTable();
                    currentListRow = -1;
                    currentlistItem = 0;
                    listItemNum = 0;
                    XmlNodeList allListItems = data.SelectNodes("//df:listItem", nm);
                    ColumnDefinition columnDef2 = new ColumnDefinition();
                    columnDef2.Width = GridLength.Auto;
                    currentList.MAMLGrid.ColumnDefinitions.Add(columnDef2);
                    ColumnDefinition columnDef3 = new ColumnDefinition();
                    columnDef3.Width = new GridLength(1, GridUnitType.Star);
                    currentList.MAMLGrid.ColumnDefinitions.Add(columnDef3);

                    if (inExpander)
                    {
                        currentExpander.MAMLAnswer.Children.Add(currentList);
                    }
                    else
                    {
                        mw.MAMLContent.Children.Add(currentList);
                    }

                    // Only the exact class value "ordered" numbers the items; anything else uses
                    // bullets.
                    if (data.Attributes["class"] != null && data.Attributes["class"].Value == "ordered")
                    {
                        orderedList = true;
                        stepIndex = 0;
                    }
                    else
                    {
                        orderedList = false;
                    }
                    break;
                case FAQDIVID:
                    // Adds a spacer paragraph before the group.
                    mw.MAMLContent.Children.Add(getParaControl());
                    break;
                case STEPID:
                    // For example, the third step of a procedure starts a paragraph with "3. ".
                    // The step's para appends its text to that paragraph.
                    stepIndex++;
                    currentPara = getParaControl();
                    currentPara.paraText.Inlines.Add(stepIndex + ". ");
                    break;
                case NAVIGATIONLINKID:
                    // A link handled here, such as one directly under relatedLinks, is added to
                    // the window as its own paragraph.
                    Hyperlink link = getNavigationLink(data);
                    currentPara = getParaControl();
                    currentPara.paraText.Inlines.Add(link);
                    mw.MAMLContent.Children.Add(currentPara);
                    currentPara = getParaControl();
                    break;
                case SHELLEXECUTELINKID:
                    Hyperlink link2 = getShellExecuteLink(data);
                    currentPara = getParaControl();
                    currentPara.paraText.Inlines.Add(link2);
                    mw.MAMLContent.Children.Add(currentPara);
                    currentPara = getParaControl();
                    break;
                case TABLEID:
                    // A new table; currentTableRow is reset here, and the column counter is reset
                    // at each row.
                    currentTable = new MAMLTable();
                    currentTableRow = -1;
                    if (inExpander)
                    {
                        currentExpander.MAMLAnswer.Children.Add(currentTable);
                    }
                    else
                    {
                        mw.MAMLContent.Children.Add(currentTable);
                    }
                    break;
                case ROWID:
                    // Adds an auto-height row. For a table with a title and two rows, the title
                    // uses row 0 and the data rows use 1 and 2.
                    currentTableColumn = -1;
                    RowDefinition tableRowDef = new RowDefinition();
                    tableRowDef.Height = GridLength.Auto;
                    currentTable.MAMLGrid.RowDefinitions.Add(tableRowDef);
                    currentTableRow++;
                    break;
                case ENTRYID:
                    // Each entry adds a ColumnDefinition. Two rows of two entries therefore add
                    // four auto columns, while cells use columns 0 and 1; the extra auto columns
                    // stay empty.
                    ColumnDefinition entryColumnDef = new ColumnDefinition();
                    entryColumnDef.Width = GridLength.Auto;
                    currentTable.MAMLGrid.ColumnDefinitions.Add(entryColumnDef);
                    currentTableColumn++;
                    break;
                case HEADERENTRYID:
                    ColumnDefinition headerColumnDef = new ColumnDefinition();
                    headerColumnDef.Width = GridLength.Auto;
                    currentTable.MAMLGrid.ColumnDefinitions.Add(headerColumnDef);
                    currentTableColumn++;
                    break;
                case FOOTERENTRYID:
                    ColumnDefinition footerColumnDef = new ColumnDefinition();
                    footerColumnDef.Width = GridLength.Auto;
                    currentTable.MAMLGrid.ColumnDefinitions.Add(footerColumnDef);
                    currentTableColumn++;
                    break;
                case CHKBOXDIVID:
                    // Adds a spacer paragraph before the checkbox group.
                    mw.MAMLContent.Children.Add(getParaControl());
                    break;
                case CHKBOXID:
                     // Built with the settingName captured by parseMAML. The value is then
                     // cleared, so a following chkBox without the attribute gets "".
                     currentChkBox = getCheckboxControl();
                    mw.MAMLContent.Children.Add(currentChkBox);
                    settingName = "";
                    break;

            }
       }
        
        /// <summary>
        /// Return a new para control.
        /// </summary>
        private MAMLPara getParaControl()
        {
            // Returns a new control on every call. A WPF element can have only one parent, so
            // callers must not add the same control to two panels.
            MAMLPara newPara = new MAMLPara();
            return newPara;
        }

        /// <summary>
        /// Given a para node, this function checks all child nodes.
        /// </summary>
        /// <param name="para"></param>
        /// <param name="data"></param>
        private MAMLPara parseInlines(MAMLPara para, XmlNode data)
        {

                // Appends WPF inlines to the paragraph's TextBlock, one for each direct child, in
                // document order. Element names not handled below add nothing.
                XmlNodeList allChildNodes = data.ChildNodes;
                foreach (XmlNode node in allChildNodes)
                {
                    csSettings settings = new csSettings();
                    if (node.Name == "#text")
                    {
                        // trim removes only CR, LF and tab characters, so spaces between words and
                        // around inline elements survive.
                        para.paraText.Inlines.Add(new Run(trim(node.InnerText)));
                        continue;
                    }
                    if (node.Name == "ui")
                    {
                        // ui, alertInline and newTerm are all rendered bold; italic is rendered in
                        // italics.
                        para.paraText.Inlines.Add(new Bold(new Run(trim(node.InnerText))));
                        continue;
                    }
                    if (node.Name == "italic")
                    {
                        para.paraText.Inlines.Add(new Italic(new Run(trim(node.InnerText))));
                        continue;
                    }
                    if (node.Name == "alertInline")
                    {
                        para.paraText.Inlines.Add(new Bold(new Run(trim(node.InnerText))));
                        continue;
                    }
                    if (node.Name == "navigationLink")
                    {
                        para.paraText.Inlines.Add(getNavigationLink(node));
                        continue;
                    }
                    if (node.Name == "shellExecuteLink")
                    {
                        para.paraText.Inlines.Add(getShellExecuteLink(node));
                        continue;
                    }
                    if (node.Name == "embedObject")
                    {
                        // embedObject becomes an inline image; its file is resolved by
                        // getInlineImage.
                        InlineUIContainer obj = getInlineImage(node);
                        para.paraText.Inlines.Add(obj);
                        continue;
                    }
                    if (node.Name == "newTerm")
                    {
                        para.paraText.Inlines.Add(new Bold(new Run(trim(node.InnerText))));
                        continue;
                    }
                    // The argument name is the element name minus its first six characters. For
                    // example, "param_UserName" looks up "UserName", the same name the title
                    // handling extracts from "<param_UserName". A name with no matching argument
                    // adds nothing.
                    if (node.Name.Contains("param") == true)
                    {
                        int paramLength = node.Name.Length - 6;
                        string param = node.Name.Substring(6, paramLength);
                        if (mamlArgs.Length > 0)
                        {
                            foreach (string item in mamlArgs)
                            {
                                if (item.Split('=')[0].ToLower() == param.ToLower())
                                {
                                    string[] split = item.Split('=');
                                    para.paraText.Inlines.Add(split[1]);
                                }
                            }
                        }  
                    }
                }
            return para;
        }

        /// <summary>
        /// Builds a inline uri link.
        /// </summary>
        /// <param name="navLinkNode"></param>
        private Hyperlink getNavigationLink(XmlNode navLinkNode)
        {
            csSettings settings = new csSettings();
            //linkText inside node
            XmlNode linkTextNode = navLinkNode.SelectSingleNode("df:linkText", nm);
            // linkText holds either an embedded image or plain text. Image links have their
            // underline removed.
            XmlNode objectNode = linkTextNode.SelectSingleNode("df:embedObject", nm);
            Hyperlink link;
            if (objectNode != null)
            {
                InlineUIContainer image = getInlineImage(objectNode);
                link = new Hyperlink(image);
                link.TextDecorations = null;
            }
            else
            {
                link = new Hyperlink(new Run(trim(linkTextNode.InnerText)));
            }

            //uri inside node
            XmlNode uriNode = navLinkNode.SelectSingleNode("df:uri", nm);
            // The target is the href attribute of the uri child.
            string uriString = uriNode.Attributes["href"].Value;
            // One specific help href is replaced by a relative command line for a local program.
            // That string has no scheme, so link_RequestNavigate handles it in its final branch
            // and launches it.
            if (uriString == "mshelp://OEM/?id=hp.npc.hptotalcareassistantfaq")
            {
                string faqProtocol = "Resources\\TorraVel.exe /HPSupportAssistantFAQ Resources/Content";
                link.NavigateUri = new Uri(faqProtocol, UriKind.RelativeOrAbsolute);
                link.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(link_RequestNavigate);
                return link;
            }
            // Any other href goes through Uri(string), which needs an absolute URI.
            link.NavigateUri = new Uri(uriString);
            link.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(link_RequestNavigate);
            return link;
        }

        /// <summary>
        /// Builds a inline shell execute link.
        /// </summary>
        /// <param name="linkNode"></param>
        private Hyperlink getShellExecuteLink(XmlNode linkNode)
        {
            //linkText inside node
            XmlNode linkTextNode = linkNode.SelectSingleNode("df:linkText", nm);
            Hyperlink link;
            // Link text is built the same way as in getNavigationLink.
            XmlNode objectNode = linkTextNode.SelectSingleNode("df:embedObject", nm);
            if (objectNode != null)
            {
                InlineUIContainer image = getInlineImage(objectNode);
                link = new Hyperlink(image);
                link.TextDecorations = null;
            }
            else
            {
                link = new Hyperlink(new Run(trim(linkTextNode.InnerText)));
            }

            //command inside node
            XmlNode commandNode = linkNode.SelectSingleNode("df:command", nm);
            // The command text is accepted as a relative or absolute URI, so plain command lines
            // with spaces pass. The click handler splits them on spaces.
            string commandString = commandNode.InnerText;
            link.NavigateUri = new Uri(commandString, UriKind.RelativeOrAbsolute);
            link.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(link_RequestNavigate);
            return link;
            
        }

        /// <summary>
        /// Builds a inline image control.
        /// </summary>
        /// <param name="objectNode"></param>
        private InlineUIContainer getInlineImage(XmlNode objectNode)
        {
            // The objectUri href is turned into a file path by getImagePath.
            XmlNode objectUriNode = objectNode.SelectSingleNode("df:objectUri", nm);
            string imagePath = SFSettings.getImagePath(objectUriNode.Attributes["href"].Value);
            Image image = new Image();
            // When the file is missing, an Image with no source is still returned, so the
            // paragraph layout continues without a picture.
            if (File.Exists(imagePath))
            {
                BitmapImage currentImage = new BitmapImage();
                currentImage.BeginInit();
                currentImage.UriSource = new Uri(imagePath);
                currentImage.EndInit();
                // The displayed width is set to the bitmap's pixel width.
                image.Width = currentImage.PixelWidth;
                image.Source = currentImage;
            }
            InlineUIContainer inlineImage = new InlineUIContainer(image);
            return inlineImage;
        }

        /// <summary>
        /// Removes special characters from string text.
        /// </summary>
        /// <param name="text"></param>
        private string trim(string text)
        {
            // Line breaks are removed without inserting a space, so "Hello\nworld" becomes
            // "Helloworld". Leading and trailing spaces stay.
            text = text.Replace("\r", "");
            text = text.Replace("\n", "");
            text = text.Replace("\t", "");
            return text;
        }

        /// <summary>
        /// Handles click events for inline shell execute and uri links.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void link_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            csSettings settings = new csSettings();
            // "%25" is turned back into "%" before environment variables are expanded, so both
            // "%25TEMP%25" and "%TEMP%" resolve to the TEMP value.
            string url = parseEnvVariables(e.Uri.ToString().Replace("%25","%"));

            // mshelp links are displayed in the help pane through DisplayTask.
            if (url.ToLower().StartsWith("mshelp://") == true)
            {
                IHxHelpPane helpPane = new HxHelpPaneClass();
                helpPane.DisplayTask(url);
            }
            else if (url.ToLower().StartsWith("http://") == true)
            {
                try
                {
                    // A quoted http URL is handed to Process.Start; failures are ignored. https
                    // URLs do not match this test and reach the final branch.
                    Process.Start("\"" + url + "\"");
                }
                catch { }
            }
            else if (url.ToLower().StartsWith("nav:") == true)
            {
                string appPath = settings.getMainAppPath();
                // "nav:Guides intro" loads topic "intro" from the folder "Guides\" under the main
                // app path. "nav:intro" reuses currentPath. With three or more words, the else
                // branch treats the first word as the topic.
                string command = url.Substring(4);
                string[] arr = command.Split(' ');
                if(arr.Length == 2)
                {
                    string newTopicID = arr[1];
                    string newPath = arr[0].EndsWith("\\") ? (appPath + arr[0]) : (appPath + arr[0] + "\\");
                    loadNewFile(newTopicID, newPath);
                }
                else
                {
                    string newTopicID = arr[0];
                    string newPath = (string)Application.Current.Properties["currentPath"];
                    loadNewFile(newTopicID, newPath);
                }
            }
            else
            {
                // The first space-separated word is the program and the rest are its arguments.
                // For "tool a b", the program is "tool" and args is " a b", with a leading space.
                string[] arr = url.Split(' ');
                string appPath = settings.getMainAppPath() + "Solutions\\";
                // The program is looked up in the Solutions folder first. If it is not there, it
                // is started as written. Launch errors are swallowed in every branch.
                if (File.Exists(appPath + arr[0]) == false)
                {
                    appPath = "";
                }
                string args = "";
                if (arr.Length > 1)
                {
                    for (int i = 1; i < arr.Length; i++)
                    {
                        args = args + " " + arr[i];
                    }
                    try
                    {
                        Process.Start("\"" + appPath + arr[0] + "\"", args);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        Process.Start("\"" + appPath + arr[0] + "\"");
                    }
                    catch { }
                }
            }
                
        }

        /// <summary>
        /// Replaces env variables with actual text.
        /// </summary>
        /// <param name="text"></param>
        private string parseEnvVariables(string text)
        {
            System.Collections.IDictionary variables =
            System.Environment.GetEnvironmentVariables();
            // Every environment variable is tried in turn, with a case-insensitive match on
            // %NAME%. Each variable is substituted at its first match.
            foreach (string key in variables.Keys)
            {
                if (text.ToLower().Contains("%"+key.ToLower()+"%"))
                {
                    int indexOf = text.ToLower().IndexOf("%" + key.ToLower() + "%");
                    // The offset indexOf + key.Length + 2 skips both percent signs. For example,
                    // with TEMP set to "T", "%temp%\x" becomes "T\x".
                    text = text.Substring(0, indexOf) + variables[key] + text.Substring(indexOf + key.Length + 2);
                }
            }
            return text;
        }

        /// <summary>
        /// Loads a new xml file into the viewer.
        /// </summary>
        /// <param name="topicID"></param>
        /// <param name="path"></param>
        private void loadNewFile(string topicID, string path)
        {
            // The current document is saved before the new constructor overwrites the "xmlDoc"
            // property.
            this.xmlDoc = (XmlDocument)Application.Current.Properties["xmlDoc"];
            // The new parser loads its topic and publishes its document in application properties.
            MamlParser mp = new MamlParser(topicID, path, mamlArgs);
            MamlWindow mw = (MamlWindow)Application.Current.Properties["mainWindow"];
            // Parses from the new root with parentIndex -1, which first clears the window
            // registered as "mainWindow".
            mp.parseMAML(-1, mw, ((XmlDocument)Application.Current.Properties["xmlDoc"]).DocumentElement);
                mw.btnBack.Visibility = Visibility.Visible;
            // The previous topic's parser, still holding its document in xmlDoc, is pushed onto
            // contentList, and the back button is made visible.
            contentList.Add(this);
        }

        /// <summary>
        /// Builds a display title paragraph.
        /// </summary>
        /// <param name="text"></param>
        private MAMLPara getTitleControl(string text)
        {
            MAMLPara titleControl = new MAMLPara();
            // Text is trimmed again here, then drawn bold at font size 18 with wrapping.
            titleControl.paraText.Inlines.Add(new Bold(new Run(trim(text))));
            titleControl.paraText.FontSize = 18;
            titleControl.paraText.TextWrapping = TextWrapping.Wrap;
            return titleControl;
        }

        /// <summary>
        /// Builds checkoxControl
        /// </summary>
        private MAMLCheckbox getCheckboxControl()
        {
            if (mamlArgs.Length > 0)
            {
                // The last "resourcename" argument wins. callingRes is a field, so a value found
                // once is kept for later checkboxes.
                foreach (string item in mamlArgs)
                {
                    if (item.Split('=')[0].ToLower() == "resourcename")
                    {
                        callingRes = item.Split('=')[1];
                    }
                }
            }  
            MAMLCheckbox cb = new MAMLCheckbox(callingRes, settingName);
            return cb;
                
        }

        /// <summary>
        /// Builds expanderControl.
        /// </summary>
        private MAMLAccordion getExpanderControl()
        {
            MAMLAccordion newExpander = new MAMLAccordion();
            // Accordions start collapsed unless the current faqEntry asked to be expanded.
            if (expand == true)
            {
                newExpander.MAMLExpander.IsExpanded = true;
            }
            return newExpander;
        }
    }
}
