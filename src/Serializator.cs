using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using LitJson;

/// <summary>
/// JSON forms of grids and lists. A list item is a JSON object of its public fields; a null list
/// is a JSON null.
/// </summary>
public static class Serializator
{
	/// <summary>
	/// An array of rows, each an array of ints.
	/// </summary>
	public static JsonData SerializeGridArray(int[,] grid)
	{
		JsonData rows = new JsonData();
		rows.SetJsonType(JsonType.Array);

		for(int r = 0; r < grid.GetLength(0); r++)
		{
			JsonData row = new JsonData();
			row.SetJsonType(JsonType.Array);
			for(int c = 0; c < grid.GetLength(1); c++)
			{
				row.Add(grid[r, c]);
			}
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>
	/// A rows x cols grid; cells the data does not hold stay 0.
	/// </summary>
	public static int[,] DeserializeGridArray(JsonData d, int rows, int cols)
	{
		int[,] grid = new int[rows, cols];

		for(int r = 0; r < rows && r < d.Count; r++)
		{
			for(int c = 0; c < cols && c < d[r].Count; c++)
			{
				grid[r, c] = (int)d[r][c];
			}
		}
		return grid;
	}

	public static JsonData SerializeList<T>(List<T> list)
	{
		if(list == null)
		{
			return null;
		}

		JsonData items = new JsonData();
		items.SetJsonType(JsonType.Array);
		foreach(T item in list)
		{
			items.Add(JsonMapper.ToObject(JsonMapper.ToJson(item)));
		}
		return items;
	}

	/// <summary>
	/// Items are made without a constructor call (GridCoord has no parameterless one), then their
	/// public fields are set.
	/// </summary>
	public static List<T> DeserializeList<T>(JsonData d)
	{
		if(d == null)
		{
			return null;
		}

		List<T> list = new List<T>();
		for(int i = 0; i < d.Count; i++)
		{
			object item = RuntimeHelpers.GetUninitializedObject(typeof(T));
			foreach(FieldInfo f in typeof(T).GetFields())
			{
				f.SetValue(item, Convert.ChangeType(ValueOf(d[i][f.Name]), f.FieldType));
			}
			list.Add((T)item);
		}
		return list;
	}

	private static object ValueOf(JsonData d)
	{
		if(d.IsInt)
		{
			return (int)d;
		}
		if(d.IsLong)
		{
			return (long)d;
		}
		if(d.IsDouble)
		{
			return (double)d;
		}
		if(d.IsBoolean)
		{
			return (bool)d;
		}
		return (string)d;
	}
}
