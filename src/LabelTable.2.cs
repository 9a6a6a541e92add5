using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UpgradeDatabase
{
    /// <summary>
    /// 自定义标签
    /// </summary>
    public class LabelTable : AbstractTable
    {
        private LabelConverter m_LabelConverter;

        public LabelTable()
        {
            m_LabelConverter = new LabelConverter();
        }

        public override string NewTableName
        {
            get { return @"PE_Label"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_Label"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_Label ORDER BY LabelID ASC"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级自定义标签....\r\n");

            // 自定义标签
            m_LabelConverter.ConnSourceTemp = ConnSourceTemp;
            // This is set before base.Upgrade so the converter has the connection for every label.
            return base.Upgrade();
        }

        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // 标签名称
            string label = rdrSource.GetString("LabelName");
            // 模板名称
            string templatename = (string)AppDomain.CurrentDomain.GetData("DefaultTemplateProject");
            // 当前程序路径
            string basedirectory = AppDomain.CurrentDomain.BaseDirectory;

            // 标签文件
            string xml = Path.Combine(basedirectory, @"Website/Template/" + templatename + @"/标签库/" + label + ".config");

            // 标签内容
            StringBuilder contentBuilder = new StringBuilder();
            // Each label row becomes a .config file instead of a target-table row, and cmdTarget
            // is not used. A label with the same name overwrites the earlier file.
            contentBuilder.Append("<root>\n");
            // 标签类别
            contentBuilder.Append("<LabelType>" + rdrSource.GetString("LabelClass") + "</LabelType>\n");

            // 缓存时间
            contentBuilder.Append("<CacheTime>" + rdrSource.GetInt16("reFlashTime").ToString() + "</CacheTime>\n");

            // 旧的标签分类
            int labelTypeOld = rdrSource.GetInt16("LabelType");
            // 标签模板修改
            m_LabelConverter.Template = rdrSource.GetUnHtmlDecodeString("LabelContent");
            // These are set on every row because ConvertStaticLabelContent leaves TemplateType at
            // 10000.
            m_LabelConverter.ModuleType = -1;
            m_LabelConverter.TemplateType = 1;
            m_LabelConverter.Convert();

            switch (labelTypeOld)
            {
                case 0:  // 静态标签
                    // For static labels LabelIntro is a description. For types 1 and 3 the same
                    // column holds the query and goes into LabelSqlString.
                    contentBuilder.Append("<LabelIntro>" + rdrSource.GetString("LabelIntro") + "</LabelIntro>\n");
                    contentBuilder.Append("<LabelDataType>static</LabelDataType>\n");
                    contentBuilder.Append("<OutType>txt</OutType>\n");
                    // 覆盖模板的变量转换
                    contentBuilder.Append("<LabelTemplate><![CDATA[" + ConvertStaticLabelContent(m_LabelConverter.Template) + "]]></LabelTemplate>");
                    break;
                case 1: // sql标签
                    contentBuilder.Append("<LabelIntro></LabelIntro>\n");
                    contentBuilder.Append("<LabelSqlString>" + rdrSource.GetString("LabelIntro") + "</LabelSqlString>\n");
                    contentBuilder.Append("<LabelDataType>sql_sysquery</LabelDataType>\n");
                    contentBuilder.Append("<OutType>sin</OutType>\n");
                    contentBuilder.Append("<LabelTemplate><![CDATA[" + m_LabelConverter.Template + "]]></LabelTemplate>");
                    break;
                // Type 2 and any unlisted type get no intro, data type, output type or template.
                // The file still gets the type, cache time and parameters.
                case 2:
                    //用户自定义
                    break;
                case 3: // xml标签
                    contentBuilder.Append("<LabelIntro></LabelIntro>\n");
                    contentBuilder.Append("<LabelSqlString>" + rdrSource.GetString("LabelIntro") + "</LabelSqlString>\n");
                    contentBuilder.Append("<LabelDataType>sql_sysquery</LabelDataType>\n");
                    contentBuilder.Append("<OutType>sin</OutType>\n");
                    contentBuilder.Append("<LabelTemplate><![CDATA[" + m_LabelConverter.Template + "]]></LabelTemplate>");
                    break;
            }

            // 自定义参数
            string fieldlist = rdrSource.GetString("fieldlist");
            if (!string.IsNullOrEmpty(fieldlist))
            {
                // Example: "a|||b|||" gives attributes a and b, because empty entries are dropped.
                string[] fields = fieldlist.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string name in fields)
                {
                    contentBuilder.Append("<attributes><name>" + name + "</name><default></default><intro></intro></attributes>");
                }
            }

            contentBuilder.Append("</root>");

            // 写入文件
            LabelTable.WriteFile(xml, contentBuilder.ToString());
        }

        // 转变静态标签内容,因为这里标签中有如下的格式{input(0)}
        protected string ConvertStaticLabelContent(string labelContent)
        {
            // Each {input(n)} placeholder becomes an xsl:value-of element, and the text is then
            // converted again with TemplateType 10000. The converter keeps that Template and
            // TemplateType afterwards.
            Regex regex = new Regex(@"\{input\([0-9]{1,}\)\}", RegexOptions.Compiled);
            labelContent = regex.Replace(labelContent, "<xsl:value-of select=\"\\$input$1\"/>");
            m_LabelConverter.Template = labelContent;
            m_LabelConverter.TemplateType = 10000;
            return m_LabelConverter.Convert();
        }

        // 写文件
        public static string WriteFile(string file, string fileContent)
        {
            FileInfo fi = new FileInfo(file);

            // Every missing folder on the path is created, including the label folder of a new
            // template.
            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);
            // FileMode.Create replaces any existing file.
            FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("utf-8"));
            try
            {
                sw.Write(fileContent);
                return fileContent;
            }
            catch (Exception e)
            {
                throw new FileNotFoundException(e.ToString());
            }
            finally
            {
                // The writer and the stream are flushed and closed on every path, including after
                // an exception.
                sw.Flush();
                fs.Flush();
                sw.Close();
                fs.Close();
            }
        }
    }
}
