using System.Xml;

namespace IXMENEX
{
    /// <summary>
    /// An interface that allows serilaztion to and from Xml
    /// </summary>
    interface IXmlStore
    {
        /// <summary>
        /// Stores XML info to the specified xml object model node.
        /// </summary>
        /// <param name="toNode"></param>
        /// <remarks>
        /// It is implied that "this" adheres to the structure defined within the snippets of data
        /// that is used by it's parent velvatix project (either ChargerInfo or TestInfo).
        /// </remarks>
        void ToXml(XmlNode toNode);

        /// <summary>
        /// Reads info from the specified xml object model node into itself.
        /// </summary>
        /// <param name="fromNode"></param>
        /// <remarks>
        /// It is implied that this adheres to the structure defined within the snippets of data
        /// that is used by it's parent velvatix project (either ChargerInfo or TestInfo).
        /// </remarks>
        void FromXml(XmlNode fromNode);
    }
}
