/*
 * Parses and rebuilds a semicolon-separated list of comma-separated transforms keyed by their
 * first field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreTro.Client 
{
	internal class Transforms : Dictionary<string, Tuple<string, string>>
	{
		public int ExpectedTransformCount { get; set; }
		public void SetTransformString(string str)
		{
			// For example, "a,b,c;d,e" maps a to (b,c) and d to (e, empty). Each item needs at
			// least two fields, and a repeated key makes Add throw.
			var items = str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			foreach(var item in items)
			{
				var components = item.Split(',');
				Add(components[0], new Tuple<string, string>(components[1], components.Count() > 2 ? components[2] : ""));
			}
		}
		public string GetTransformString()
		{
			string res = "";
			foreach(var trans in this)
			{
				res += trans.Key + "," + trans.Value.Item1 + "," + trans.Value.Item2 + ";";
			}
			return res.TrimEnd(';');
		}
	}
}
