/*
 * Holds one rule for converting an old label into a new one: the old label type, a regex pattern
 * that finds it, the new label name with its parameter name and value arrays, and an optional
 * delegate for custom conversion. The regex is built from Pattern the first time MatchRegx is
 * read, and then reused.
 */
using System.Text.RegularExpressions;

namespace UpgradeDatabase
{
    /// <summary>
    /// 标签转换信息
    /// </summary>
    public class LabelConvertInfo
    {
        public delegate void ConvertLabelFun(LabelConvertInfo labelConvertInfo);
        private string m_LabelType = "";
        /// <summary>
        /// 原标签类型
        /// </summary>
        public string LabelType
        {
            get { return m_LabelType; }
            set { m_LabelType = value; }
        }

        private string m_NewLabelName = "";
        /// <summary>
        /// 新标签名称
        /// </summary>
        public string NewLabelName
        {
            get { return m_NewLabelName; }
            set { m_NewLabelName = value; }
        }

        private string m_Pattern;
        /// <summary>
        /// 原标签匹配正则表达式
        /// </summary>
        public string Pattern
        {
            get { return m_Pattern; }
            set { m_Pattern = value; }
        }

        /// <summary>
        /// Both arrays stay null until a caller sets them.
        /// </summary>
        private string[] m_NewParameterNames;
        private string[] m_NewParameterValues;
        /// <summary>
        /// 新标签参数值
        /// </summary>
        public string[] NewParameterValues
        {
            get { return m_NewParameterValues; }
            set { m_NewParameterValues = value; }
        }
        
        /// <summary>
        /// 新标签参数名称
        /// </summary>
        public string[] NewParameterNames
        {
            get { return m_NewParameterNames; }
            set { m_NewParameterNames = value; }
        }
        private ConvertLabelFun m_ConvertLabel = null;
        /// <summary>
        /// 自定义转换指定的标签类型，如果存在，将会直接调用此方法转换
        /// </summary>
        public ConvertLabelFun NewConvertLabelFun
        {
            get { return m_ConvertLabel; }
            set { m_ConvertLabel = value; }
        }

        /// <summary>
        /// 执行自定义的转换委托函数。
        /// </summary>
        public void ConvertLabelDefinition()
        {
            // The delegate gets this object and can read or change its properties. With
            // NewConvertLabelFun unset, this call throws NullReferenceException, so callers must
            // set it first.
            m_ConvertLabel(this);
        }
        private string m_Id = "";

        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        private System.Text.RegularExpressions.Regex m_MatchRegx;

        public System.Text.RegularExpressions.Regex MatchRegx
        {
            get
            {
                // Once built, the regex is cached, so changing Pattern afterwards does not rebuild
                // it. While Pattern is null or empty the getter returns null and tries again on
                // the next read.
                if (m_MatchRegx == null)
                {
                    if (!string.IsNullOrEmpty(Pattern))
                    {
                        m_MatchRegx = new Regex(
                            Pattern,
                            RegexOptions.Compiled);
                    }
                }
                return m_MatchRegx;
            }
        }
    }
}
