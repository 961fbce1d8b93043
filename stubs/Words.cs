// Stand-in for the paid Aspose.Words library: a document is an ordered list of text nodes, with
// a builder that writes before a node and, as the host's part, the find-and-replace that calls
// an IReplacingCallback for each match. Only what Pelleren.Web.AsposeInterface uses; no licence
// is ever accepted.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Words.Replacing;

namespace Aspose.Words
{
    /// <summary>
    /// Reads the licence it is given and never accepts it.
    /// </summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
            new StreamReader(stream).ReadToEnd();
        }
    }

    /// <summary>
    /// A run of text in a document.
    /// </summary>
    public class Node
    {
        internal Node(Document document, string text)
        {
            Document = document;
            Text = text;
        }

        public Document Document { get; }
        internal string Text { get; set; }
    }

    public class Document
    {
        internal readonly List<Node> Nodes = new List<Node>();

        /// <summary>
        /// The text of every node, in order.
        /// </summary>
        public string GetText()
        {
            return string.Concat(Nodes.Select(n => n.Text));
        }

        /// <summary>
        /// For each match of pattern, from the last to the first, puts the matched text in a node
        /// of its own, hands it to the callback as MatchNode, and removes it when the answer is
        /// Replace.
        /// </summary>
        public void Replace(Regex pattern, IReplacingCallback callback)
        {
            foreach (Match m in pattern.Matches(GetText()).Cast<Match>().Where(m => m.Length > 0).Reverse())
            {
                int first = SplitAt(m.Index);
                int last = SplitAt(m.Index + m.Length);
                Node match = new Node(this, m.Value);
                Nodes.RemoveRange(first, last - first);
                Nodes.Insert(first, match);
                if (callback.Replacing(new ReplacingArgs(match)) == ReplaceAction.Replace)
                    Nodes.Remove(match);
            }
        }

        /// <summary>
        /// Splits the node that spans offset, and gives the index of the node that starts there.
        /// </summary>
        private int SplitAt(int offset)
        {
            int start = 0;
            for (int i = 0; i < Nodes.Count; i++)
            {
                string text = Nodes[i].Text;
                if (offset == start)
                    return i;
                if (offset < start + text.Length)
                {
                    Nodes[i].Text = text.Substring(0, offset - start);
                    Nodes.Insert(i + 1, new Node(this, text.Substring(offset - start)));
                    return i + 1;
                }
                start += text.Length;
            }
            return Nodes.Count;
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;
        private Node position;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Writes from now on just before node.
        /// </summary>
        public void MoveTo(Node node)
        {
            position = node;
        }

        /// <summary>
        /// Inserts the text before the node moved to, or at the end of the document.
        /// </summary>
        public void Write(string text)
        {
            int index = position == null ? document.Nodes.Count : document.Nodes.IndexOf(position);
            document.Nodes.Insert(index, new Node(document, text));
        }
    }
}

namespace Aspose.Words.Replacing
{
    public enum ReplaceAction { Replace }

    public interface IReplacingCallback
    {
        ReplaceAction Replacing(ReplacingArgs e);
    }

    public class ReplacingArgs
    {
        internal ReplacingArgs(Node matchNode)
        {
            MatchNode = matchNode;
        }

        public Node MatchNode { get; }
    }
}
