/*
 * Serialized color scheme row made of an index and a list of colors, each named by an id string.
 */
using ValviLix.UnityDatabase.Records;
using Level;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public sealed class ColorData
	{
        public string ColorId;
		public Color Color;
    }

	[Serializable]
	public sealed class SchemeRecord : BaseRecord
	{
		[SerializeField]
		private int							schemeIndex;

		/// <summary>
		/// New records start with two blank ColorData entries, each with a null id and a default
		/// color.
		/// </summary>
		[SerializeField]
		private List<ColorData>				colors = new List<ColorData> { new ColorData(), new ColorData() };

		public int SchemeIndex
		{
			get { return schemeIndex; }
		}

		public IEnumerable<ColorData> Colors
		{
			// Returns the list itself, typed as IEnumerable, so callers see live contents but
			// cannot add or remove without a cast.
			get { return colors; }
		}
	}
}
