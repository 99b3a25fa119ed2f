using System.Text;

/// <summary>
/// String helpers that share one StringBuilder, so frequent label updates make no builder garbage.
/// </summary>
public static class StringUtil
{
    private static readonly StringBuilder m_Builder = new StringBuilder();

    public static string AppendFormat(string format, params object[] args)
    {
        m_Builder.Length = 0;
        m_Builder.AppendFormat(format, args);
        return m_Builder.ToString();
    }
}
