/*
 * Splits CSV text into a grid of strings, indexed by column then row, by running a regex over each
 * line; DebugOutputGrid logs such a grid.
 */
using System;
using System.Linq;
using UnityEngine;

using System.Text;
using System.Text.RegularExpressions;

namespace Common.Serialization
{
	public sealed class CsvReader
	{
		/// <summary>
		/// Each match is one field: an empty field ahead of a comma, a quoted field in which
		/// doubled quotes are kept as two, or an unquoted run of non-comma characters.
		/// </summary>
		private const string PATTERN = @"(((?<x>(?=[,]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,]+)),?)";

		public static void DebugOutputGrid(string[,] grid)
		{
			StringBuilder textOutput = new StringBuilder();
			textOutput.AppendLine(string.Format("[{0},{1}]", grid.GetUpperBound(0), grid.GetUpperBound(1)));

			for (int i = 0; i < grid.GetUpperBound(1); i++)
			{
				string rowOutput = string.Empty;

				for (int j = 0; j < grid.GetUpperBound(0); j++)
				{
					rowOutput += grid[j, i] + "|";
				}

				textOutput.AppendLine(rowOutput);
			}

			Debug.Log(textOutput.ToString());
		}

		public static string[,] SplitCsvGrid(string csvText)
		{
			// Splits only on the first character of Environment.NewLine; any leftover line-break
			// character is stripped from each field later.
			string[] lines = csvText.Split(Environment.NewLine[0]);

			// find the max number of columns
			int maxColumns = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				string[] row = SplitCsvLine(lines[i]);
				maxColumns = Mathf.Max(maxColumns, row.Length);
			}

			// create new array
			string[,] outputGrid = new string[maxColumns + 1, lines.Length + 1];
			// The grid is one larger than needed in both directions, so the extra row and column
			// stay null, as do cells past a short row's end. Example: lines "a,b" and "c" give a 3
			// by 3 grid in which [1,1] is null.
			for (int y = 0; y < lines.Length; y++)
			{
				string[] row = SplitCsvLine(lines[y]);
				for (int x = 0; x < row.Length; x++)
					outputGrid[x, y] = row[x];
			}

			return outputGrid;
		}

		private static string[] SplitCsvLine(string line)
		{
			// With ExplicitCapture only the named group x captures, so Groups[1] is the field
			// text; line breaks inside it are removed.
			return (from Match m in Regex.Matches(line, PATTERN, RegexOptions.ExplicitCapture)
					select m.Groups[1].Value.Replace("\n", string.Empty).Replace("\r", string.Empty)).ToArray();
		}
	}
}
