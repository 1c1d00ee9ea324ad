/*
 * Data holders for supported languages and, per type, a modified value, a count and a file list.
 */
using System;
using System.Collections.Generic;

public class downloadConfig {
	public string[] supportLang;
	public List<changeData> lastChangeList = new List<changeData>();
}

public class changeData {
	public String typeName;
	public int lastModified;
	public int count;
	public String[] files;
}
