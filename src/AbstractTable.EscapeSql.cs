/*
 * Doubles each single quote for use inside a quoted SQL literal; null and empty pass through
 * unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
namespace UpgradeDatabase
{
	public abstract partial class AbstractTable
	{
		protected static string EscapeSql(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return input;
			}
			return input.Replace("'", "''");
		}
	}
}
