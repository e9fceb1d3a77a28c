namespace Bedrock
{
    // De dónde salieron las noticias: la web, la última copia buena o la del .exe.
    public enum NewsSource { Online, Cache, Embedded }
}
