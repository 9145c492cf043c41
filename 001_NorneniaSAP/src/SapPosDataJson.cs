/*
 * Collects named values grouped by an integer position and renders them as JSON. Add parses the
 * position and name from its key, and DataToJson writes one object per position inside a
 * "SapPosEntries" array: "PosNr" first, then each name/value pair in the order it was added.
 */
namespace Nornenia.SAP
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;
	using Nornenia.API;

	public class SapPosDataJson
	{
		/// <summary>
		/// Null until the first Add, so HasValues reports false for a fresh instance.
		/// </summary>
		private Dictionary<int, List<NameValue>> data;

		public void Add(string fullName, object obj)
		{
			if (this.data == null)
			{
				this.data = new Dictionary<int, List<NameValue>>();
			}
			// Keys take the form "position$name", so "3$MATNR" files the value under position 3 as
			// "MATNR". Empty segments are dropped and anything after the second segment is
			// ignored.
			string[] workingValues = fullName.Split(new char[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
			string value = workingValues[1];
			int position = System.Convert.ToInt32(workingValues[0], CultureInfo.InvariantCulture);
			List<NameValue> true_data;
			if (this.data.TryGetValue(position, out true_data) == false)
			{
				true_data = new List<NameValue>();
				this.data.Add(position, true_data);
			}
			true_data.Add(new NameValue() { Name = value, Value = obj });
		}

		public bool HasValues()
		{
			return this.data != null && this.data.Count > 0;
		}

		public Dictionary<int, List<NameValue>> Data
		{
			get { return data; }
		}

		public string ToJsonString()
		{
			return DataToJson(this);
		}

		public static string DataToJson(SapPosDataJson data)
		{
			if (data == null)
				return null;
			JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
			jsonSettings.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
			StringBuilder json = new StringBuilder(@"{""SapPosEntries"":[");
			bool first_item = true;
			foreach(KeyValuePair<int, List<NameValue>> kvp in data.Data)
			{
				if (first_item)
				{
					first_item = false;
				}
				else
				{
					json.Append(", ");
				}
				json.Append("{\"PosNr\":");
				// Only values pass through JsonConvert; names are inserted as raw text inside
				// quotes.
				json.Append(JsonConvert.SerializeObject(kvp.Key, jsonSettings));
				foreach (NameValue keyValPair in kvp.Value)
				{
					json.AppendFormat(", \"{0}\":", keyValPair.Name);
					json.Append(JsonConvert.SerializeObject(keyValPair.Value, jsonSettings));
				}
				json.Append("}");
			}
			json.Append("]}");
			return json.ToString();
		}
	}
}
