using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace IXMENEX
{
    /// <summary>
    /// The tests of one file or panel, in order. In a .bt2 file each test is a "Test" element under
    /// /CBATest/Tests, written by TestInfo.ToXml.
    /// </summary>
    public class Tests : IEnumerable<TestInfo>
    {
        private const string StrTest = "Test";
        private readonly List<TestInfo> m_Tests = new List<TestInfo>();

        public string Filename { get; set; }
        public int Count { get { return m_Tests.Count; } }
        public TestInfo this[int index] { get { return m_Tests[index]; } }

        public TestInfo Add(TestInfo test)
        {
            m_Tests.Add(test);
            return test;
        }

        public bool Remove(TestInfo test) { return m_Tests.Remove(test); }
        public void Clear() { m_Tests.Clear(); }
        public int IndexOf(TestInfo test) { return m_Tests.IndexOf(test); }
        public bool Contains(TestInfo test) { return m_Tests.Contains(test); }

        public void FromV1(V1Doc doc)
        {
            foreach (V1Doc.V1Test t in doc.Tests)
                Add(new TestInfo(t));
        }

        // Adds one test per element child of fromNode. The file version needs no special handling.
        public void FromXml(XmlNode fromNode, string version = null, bool isOverlay = false)
        {
            foreach (XmlNode node in fromNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    Add(new TestInfo(node, isOverlay));
            }
        }

        public void ToXml(XmlNode toNode)
        {
            foreach (TestInfo test in m_Tests)
                test.ToXml(toNode.AppendChild(toNode.OwnerDocument.CreateElement(StrTest)));
        }

        public IEnumerator<TestInfo> GetEnumerator() { return m_Tests.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
