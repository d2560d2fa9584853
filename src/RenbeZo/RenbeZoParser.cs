/*
 * Defines data types for an engagement service: two exception types, containers of optional
 * values, and an EngagementResponse that fills itself from an XML document. ParseXml reads
 * Response/Status first. For OK it reads Engage, and only when engaged reads the id, the message
 * text, up to ten typed parameters and a duration. Any other status, or any exception while
 * navigating nodes, sets Error, clears Engage and records an ErrorMessage, so callers should check
 * Error before trusting the other fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace RenbeZo
{
	public class GAInvalidConfigurationException :System.Exception
	{
	    public GAInvalidConfigurationException() {}
	    public GAInvalidConfigurationException(string message) : base(message) {}
	}

	public class GAInvalidParameterException : System.Exception
	{
	    public GAInvalidParameterException() {}
	    public GAInvalidParameterException(string message) : base(message) {}
	}

	public class EngagementValueCollection
	{
		/// <summary>
		/// Null marks a numeric slot that holds no value; the string slots start empty instead.
		/// </summary>
		public long? v1 = null;
		public long? v2 = null;
		public long? v3 = null;
		public long? v4 = null;
		public long? v5 = null;

		public string v6 = string.Empty;
		public string v7 = string.Empty;
		public string v8 = string.Empty;
		public string v9 = string.Empty;
		public string v10 = string.Empty;
	}

	public class GoalCountCollection
	{
		public long? score = null;
		public long? level = null;
		public long? experiencePoints = null;
		public long? paidCurrency = null;
		public long? grindCurrency = null;

		public int? goalCount1 = null;
		public int? goalCount2 = null;
		public int? goalCount3 = null;
		public int? goalCount4 = null;
		public int? goalCount5 = null;
		public int? goalCount6 = null;
		public int? goalCount7 = null;
		public int? goalCount8 = null;
		public int? goalCount9 = null;
		public int? goalCount10 = null;
	}

	public class EngagementResponseParameter
	{
		public int ParameterId;
		public string ParameterValue;
		public string ParameterType;

		public EngagementResponseParameter(int parameterId, string parameterValue, string parameterType)
		{
			ParameterId = parameterId;
			ParameterValue = parameterValue;
			ParameterType = parameterType;
		}
	}

	public class EngagementResponse
	{
		public bool Engage;
		public bool Error;

		public string Status;
		public string ErrorMessage;

		public long EngagementId;

		public int MessageId;
		public string MessageText;
		public string MessageFormattedText;
		public List<EngagementResponseParameter> MessageParameters;

		public int DurationSeconds;

		public EngagementResponse()
		{
			// These defaults stand unless ParseXml changes them.
			Engage = false;
			Error = false;
			MessageParameters = new List<EngagementResponseParameter> ();
		}

		public void ParseXml (XmlDocument xml)
		{
			try
			{
				// A missing node makes SelectSingleNode return null, so FirstChild throws, and the
				// catch below turns that into an error.
				string xmlStatus = xml.SelectSingleNode("Response/Status").FirstChild.InnerText;
				Status = xmlStatus;
				if (xmlStatus == "OK")
				{
					string xmlEngage = xml.SelectSingleNode("Response/Engage").FirstChild.InnerText;
					// Comparison ignores case, so "YES" or "Yes" engage; any other text leaves
					// Engage false.
					if (xmlEngage.ToLowerInvariant() == "yes")
					{
						Engage = true;
					}

					if (Engage == true)
					{
						string xmlEngagementId = xml.SelectSingleNode("Response/EngagementId").FirstChild.InnerText;
						// Error only accumulates: a failed parse sets it true, a later success
						// cannot clear it, and EngagementId becomes 0.
						Error = !long.TryParse(xmlEngagementId, out EngagementId) || Error;

						string xmlMessageId = xml.SelectSingleNode("Response/Message/Id").FirstChild.InnerText;
						Error = !int.TryParse(xmlMessageId, out MessageId) || Error;

						MessageText = xml.SelectSingleNode("Response/Message/Text").FirstChild.InnerText;
						MessageFormattedText = xml.SelectSingleNode("Response/Message/Formatted").FirstChild.InnerText;

						// Builds paths Param1 through Param10, for example i = 3 gives
						// "Response/Message/Param3" and "Response/Message/Type3".
						for (int i = 1; i <= 10; ++i)
						{
							string xmlParamValueLabel = string.Format("Response/Message/Param{0}", i);
							string xmlParamTypeLabel = string.Format("Response/Message/Type{0}", i);

							// An empty element has no FirstChild, so a pair is skipped unless both
							// type and value have content; a missing element throws instead.
							if (xml.SelectSingleNode(xmlParamTypeLabel).FirstChild != null &&
								xml.SelectSingleNode(xmlParamValueLabel).FirstChild != null)
							{
								string paramType = xml.SelectSingleNode(xmlParamTypeLabel).FirstChild.InnerText;
								string paramValue = xml.SelectSingleNode(xmlParamValueLabel).FirstChild.InnerText;

								MessageParameters.Add(new EngagementResponseParameter(i, paramValue, paramType));
							}
						}

						string xmlDurationSeconds = xml.SelectSingleNode("Response/Message/DurationSeconds").FirstChild.InnerText;
						// The parse result is ignored, so unreadable text leaves DurationSeconds 0
						// without flagging Error.
						int.TryParse(xmlDurationSeconds, out DurationSeconds);
					}
				}
				else
				{
					Error = true;
					Engage = false;
					// For a non-OK status, the error text comes from the Response/Message node.
					ErrorMessage = xml.SelectSingleNode("Response/Message").FirstChild.InnerText;
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a missing node, is reported through ErrorMessage rather
				// than rethrown.
				Error = true;
				Engage = false;
				ErrorMessage = string.Format("Error Parsing Xml - {0}", ex.Message);
			}
		}
	}
}
