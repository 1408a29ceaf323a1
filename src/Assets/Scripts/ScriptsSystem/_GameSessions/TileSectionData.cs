using System.Collections.Generic;

/// <summary>
/// Tile data.
/// </summary>
public class TileSectionData
{
	public int sectionNumber;
	public int nextSection;
	/// <summary>
	/// Starts as an empty list, never null, so a section may list no disallowed sections.
	/// </summary>
	public List<int> notAllowedSection = new List<int>();
	public string prefabTileSectionName = string.Empty;
}
