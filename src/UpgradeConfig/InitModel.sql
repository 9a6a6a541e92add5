INSERT INTO PE_Model (ModelID, ModelName, IsEshop, Description, TableName, ItemName, ItemUnit, ItemIcon, IsCountHits, Disabled, Field, DefaultTemplateFile, EnableCharge, EnableSignin) VALUES (@ModelID, N'商品', 1, N'', N'PE_U_Product', N'商品', N'件', N'', 0, 0, N'', N'', 0, 0)
-- 商品模型
GO
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, Description, TableName, ItemName, ItemUnit, ItemIcon, IsCountHits, Disabled, Field, DefaultTemplateFile, EnableCharge, EnableSignin) VALUES (@ModelID, N'转向链接', 0, N'', N'PE_U_RedirectLink', N'转向链接', N'个', N'', 0, 0, N'', N'', 0, 0)
-- 转向链接模型
GO
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, Description, TableName, ItemName, ItemUnit, ItemIcon, IsCountHits, Disabled, Field, DefaultTemplateFile, EnableCharge, EnableSignin) VALUES (@ModelID, N'公告', 0, N'', N'PE_U_Announce', N'公告', N'条', N'', 0, 0, N'', N'', 0, 0)
-- 公告模型
GO
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, Description, TableName, ItemName, ItemUnit, ItemIcon, IsCountHits, Disabled, Field, DefaultTemplateFile, EnableCharge, EnableSignin) VALUES (@ModelID, N'留言', 0, N'', N'PE_U_GuestBook', N'留言', N'条', N'', 0, 0, N'', N'', 0, 0)
-- 留言模型
GO
