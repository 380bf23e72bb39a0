// Stand-in for Internet Explorer's document interfaces (mshtml): these machines have no
// Internet Explorer, and Mono's WebBrowser gives no DOM document. Only the members that
// WordDic's GetProcWord calls.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; }
    }
}
