namespace GaltaVia
{
    /// <summary>
    /// A model or nation code that callers take either as a number or as its decimal text.
    /// </summary>
    public struct CodeValue
    {
        private readonly int m_nValue;

        public CodeValue(int nValue)
        {
            m_nValue = nValue;
        }

        public static implicit operator CodeValue(int nValue) { return new CodeValue(nValue); }
        public static implicit operator int(CodeValue value) { return value.m_nValue; }
        public static implicit operator string(CodeValue value) { return value.ToString(); }

        public override string ToString() { return m_nValue.ToString(); }
    }
}
