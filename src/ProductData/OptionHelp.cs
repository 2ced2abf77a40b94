/*
 * Pairs a multi-language title with a help text, both supplied by the caller and exposed
 * read-only; the class does no parsing or lookup of its own.
 */
namespace LanreTra.ProductData
{
    public class OptionHelp
    {
        private MultiLangEntry _title;
        private MultiLangEntry _helpText;

        public OptionHelp(MultiLangEntry title, MultiLangEntry helpText)
        {
            _title = title;
            _helpText = helpText;
        }

        public MultiLangEntry Title
        {
            get { return _title; }
        }

        public MultiLangEntry HelpText
        {
            get { return _helpText; }
        }
    }
}
