/*
 * Runs the Common and Template upgrades, then reads back files written under the Website folder
 * beside the test binaries, along with template paths stored in NewSite tables. Every file check
 * depends on the upgrade writing to that same folder that Read resolves. The checks cover skin
 * CSS, home, column and content templates, label configs and include-file rows, including names
 * with apostrophes and SQL with XML-special characters.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// ReadAllText throws if the file is absent, so a template that was never written fails the
        /// test at the read.
        /// </summary>
        private static string Read(string path)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/" + path));
        }

        [Fact]
        public void WritesTemplatesSkinsLabelsAndIncludeFiles()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Common", "Template");

                Assert.DoesNotContain("异常", log);
                Assert.Contains("升级自定义标签", log);
                Assert.Equal("body { color: #333; }", Read("Skin/Skin1.css"));
                string index = Read("Template/默认方案/首页模板/首页.html");
                Assert.StartsWith("<title>{PE.SiteConfig.sitetitle/}</title>", index);
                // Label calls keep their arguments as numbered attributes, input0 then input1.
                Assert.Contains("{PE.Label id=\"MyLabel\" input0=\"x\" input1=\"y\" /}", index);
                Assert.Equal("栏目列表", Read("Template/默认方案/栏目页模板/文章栏目_List.html"));
                // A content page with the channel's skin links that skin's style sheet and names
                // the page after its node.
                string content = Read("Template/默认方案/内容页模板/文章内容_Skin_1.html");
                Assert.Contains("Skin/Skin1.css", content);
                Assert.Contains("{PE.Label id=\"Node\"", content);
                Assert.Equal("蓝色首页", Read("Template/蓝色'风格/首页模板/O'Index.html"));
                // The label body reads its second argument as $input(1), so inputs count from 0.
                Assert.Contains("<xsl:value-of select=\"$input(1)\"/>", Read("Template/默认方案/标签库/MyLabel.config"));
                // A data label's SQL with < and & still makes a well-formed config.
                XmlDocument dataLabel = new XmlDocument();
                // LoadXml throws on a bare < or &, so loading proves the SQL was escaped;
                // InnerText then gives the unescaped text back.
                dataLabel.LoadXml(Read("Template/默认方案/标签库/NewsList.config"));
                Assert.Equal("select top 5 * from PE_Article where Hits < 10 and Status & 1 = 1", dataLabel.SelectSingleNode("root/LabelSqlString").InnerText);
                // Node -2 gets the plain home page, while node 9 on skin 1 gets the _Skin_1 copy.
                Assert.Equal("/首页模板/首页.html", db.Query("NewSite", "select DefaultTemplateFile from PE_Nodes where NodeID = -2").Rows[0][0]);
                Assert.Equal("/首页模板/文章频道首页_Skin_1.html", db.Query("NewSite", "select DefaultTemplateFile from PE_Nodes where NodeID = 9").Rows[0][0]);
                // The list form puts _List after the skin suffix, giving 文章栏目_Skin_2_List.
                Assert.Equal("/栏目页模板/文章栏目_Skin_2_List.html", db.Query("NewSite", "select ContainChildTemplateFile from PE_Nodes where NodeID = 3").Rows[0][0]);
                // A column template without the {$$$} list marker does not stop the skin pass.
                Assert.Equal("/栏目页模板/下载栏目_Skin_2.html", db.Query("NewSite", "select DefaultTemplateFile from PE_Nodes where NodeID = 4").Rows[0][0]);
                // The model keeps the unskinned content page, while the item with GeneralId 1
                // points at the skinned copy.
                Assert.Equal("/内容页模板/文章内容.html", db.Query("NewSite", "select DefaultTemplateFile from PE_Model where ModelID = 1").Rows[0][0]);
                Assert.Equal("/内容页模板/文章内容_Skin_1.html", db.Query("NewSite", "select TemplateFile from PE_CommonModel where GeneralId = 1").Rows[0][0]);
                DataTable includes = db.Query("NewSite", "select Name, IncludeType, Template from PE_IncludeFile order by ID");
                // Rows read as Name, IncludeType, Template; the first is type 1 with its label
                // inputs written into the template.
                Assert.Equal(new object[] { "最新文章", 1, "{PE.Label id=\"GetArticleList\" input0=\"0\" input1=\"10\" input2=\"true\" /}" }, includes.Rows[0].ItemArray);
            }
        }
    }
}
