/*
 * Exports each source custom label to an XML .config file in the default template project's label
 * folder, without inserting target rows. InsertRecord builds the XML from the label's class, cache
 * time, intro, template and parameter list, running the label body through the shared
 * LabelConverter, and WriteFile saves it as UTF-8. Upgrade hands the base class's ConnSourceTemp
 * to the converter before base.Upgrade starts processing rows.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.IO;
using System.Security;

namespace UpgradeDatabase
{
    public class LabelTable : AbstractTable
    {
        private LabelConverter m_LabelConverter;

        public LabelTable()
        {
            m_LabelConverter = new LabelConverter() ;
        }

        public override string NewTableName
        {
            get { return "PE_Label"; }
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
            // Set before base.Upgrade so the converter has the connection before any row is
            // processed.
            m_LabelConverter.ConnSourceTemp = base.ConnSourceTemp;
            return base.Upgrade();

        }

        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            string labelName = rdrSource.GetString("LabelName");
            // Read from the AppDomain; a label named "Foo" ends up at
            // Website/Template/<project>/标签库/Foo.config under the base directory, replacing any
            // existing file.
            string defaultTemplateProject = (string)AppDomain.CurrentDomain.GetData("DefaultTemplateProject");
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string labelFilePath = Path.Combine(baseDir, @"Website/Template/" + defaultTemplateProject + "/标签库/" + labelName + ".config");

            //xml文件
            StringBuilder sbLabelConfigContent = new StringBuilder();
            sbLabelConfigContent.Append("<root>\n");
            sbLabelConfigContent.Append("<LabelType>" + rdrSource.GetString("LabelClass") + "</LabelType>\n");
            // reFlashTime is written as the CacheTime value.
            sbLabelConfigContent.Append("<CacheTime>" + rdrSource.GetInt16("reFlashTime").ToString() + "</CacheTime>\n");

            //0为静态，1为数据调用，2为js调用
            int type = rdrSource.GetInt16("LabelType");

            // First pass with ModuleType -1 and TemplateType 1; the return value is not used, and
            // the cases below read Template afterwards.
            m_LabelConverter.Template = rdrSource.GetUnHtmlDecodeString("LabelContent");
            m_LabelConverter.ModuleType = -1;
            m_LabelConverter.TemplateType = 1;
            m_LabelConverter.Convert();    

            switch (type)
            {
                // Static labels store the escaped intro and send the template through a second
                // conversion.
                case 0://自定义标签需要转换
                    sbLabelConfigContent.Append("<LabelIntro>" + SecurityElement.Escape(rdrSource.GetString("LabelIntro")) + "</LabelIntro>\n");
                    sbLabelConfigContent.Append("<LabelDataType>static</LabelDataType>\n");
                    sbLabelConfigContent.Append("<OutType>txt</OutType>\n");
                    //转换模板
                    sbLabelConfigContent.Append("<LabelTemplate><![CDATA[" + ConvertStaticLabelContent(m_LabelConverter.Template) + "]]></LabelTemplate>");
                    break;
                // Types 1 and 3 produce the same XML: the source LabelIntro holds the query and is
                // stored, escaped, as LabelSqlString. Any other type, such as 2, adds none of
                // these elements.
                case 1:
                    sbLabelConfigContent.Append("<LabelIntro></LabelIntro>\n");
                    sbLabelConfigContent.Append("<LabelSqlString>" + SecurityElement.Escape(rdrSource.GetString("LabelIntro")) + "</LabelSqlString>\n");
                    sbLabelConfigContent.Append("<LabelDataType>sql_sysquery</LabelDataType>\n");
                    sbLabelConfigContent.Append("<OutType>sin</OutType>\n");
                    sbLabelConfigContent.Append("<LabelTemplate><![CDATA[" + m_LabelConverter.Template + "]]></LabelTemplate>");
                    break;
                case 3://标签一览表
                    sbLabelConfigContent.Append("<LabelIntro></LabelIntro>\n");
                    sbLabelConfigContent.Append("<LabelSqlString>" + SecurityElement.Escape(rdrSource.GetString("LabelIntro")) + "</LabelSqlString>\n");
                    sbLabelConfigContent.Append("<LabelDataType>sql_sysquery</LabelDataType>\n");
                    sbLabelConfigContent.Append("<OutType>sin</OutType>\n");
                    sbLabelConfigContent.Append("<LabelTemplate><![CDATA[" + m_LabelConverter.Template + "]]></LabelTemplate>");
                    break;
            }


            string fieldList = rdrSource.GetString("fieldlist");
            if (!string.IsNullOrEmpty(fieldList))
            {
                // E.g. "id|||title|||" yields id and title; empty pieces are dropped, and names
                // are written without escaping.
                string[] fields = fieldList.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string field in fields)
                {
                    //这里只保存标签参数名
                    sbLabelConfigContent.Append("<attributes><name>" + field + "</name><default></default><intro></intro></attributes>");
                }
            }
            //这里不保存参数含义，目前不可见
            sbLabelConfigContent.Append("</root>");
            //写文件
            LabelTable.WriteFile(labelFilePath,sbLabelConfigContent.ToString());
        }

        /// <summary>
        /// Turns {input(n)} placeholders into XSL variable reads, e.g. {input(3)} becomes
        /// &lt;xsl:value-of select="$input(3)"/&gt;, since $$ in the replacement is a literal
        /// dollar and $1 is the bracketed number; it then converts with TemplateType 10000 and
        /// returns that result.
        /// </summary>
        protected string ConvertStaticLabelContent(string labelContent)
        {
            //转换{input(编号)}==><xsl:value-of select="$input(编号)"/>
            Regex re = new Regex(@"\{input(\([0-9]{1,}\))\}", RegexOptions.Compiled);
            labelContent = re.Replace(labelContent, "<xsl:value-of select=\"$$input$1\"/>");

            m_LabelConverter.Template = labelContent;
            m_LabelConverter.TemplateType = 10000;
            string html = m_LabelConverter.Convert();
            return html;

        }

        /// <summary>
        /// FileMode.Create replaces any existing file; a write error is rethrown as
        /// FileNotFoundException carrying the original exception text, and the finally block
        /// flushes and closes both streams either way. Returns the content written.
        /// </summary>
        public static string WriteFile(string file, string fileContent)
        {
            FileInfo fi = new FileInfo(file);
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }

            FileStream f = new FileStream(file, FileMode.Create, FileAccess.Write);
            StreamWriter str = new StreamWriter(f, System.Text.Encoding.GetEncoding("utf-8"));

            try
            {
                str.Write(fileContent);
                return fileContent;
            }
            catch (Exception e)
            {
                throw new FileNotFoundException(e.ToString());
            }
            finally
            {
                str.Flush();
                f.Flush();
                str.Close();
                f.Close();
            }
        }
    }
}
