// Stand-in for the WinRT class Windows.Data.Xml.Dom.XmlDocument, on System.Xml: LoadXml throws on
// XML that is not well formed, as WinRT does.
namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument _document = new System.Xml.XmlDocument();

        public void LoadXml(string xml) => _document.LoadXml(xml);

        public string GetXml() => _document.OuterXml;
    }
}
