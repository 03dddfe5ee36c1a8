/*
 * Evaluates A/B test conditions by comparing a value stored in MKUserData under the condition's
 * key with the condition's own value string. The constructor maps each condition type to a typed
 * check, and CheckCondition dispatches through that map. Custom conditions use a second map,
 * filled by RegisterCustomHandler and keyed by the condition key, so a custom handler must be
 * registered before its condition is checked. Each typed check puts the stored data on the left of
 * the comparison, so GreaterThan means stored value greater than the condition value.
 */
using TorvaRa.Networking.AssetBundles;
using TorvaRa.Networking.UserData;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TorvaRa.Networking.ABTesting
{
    /// <summary>
    /// Evaluates an experiment condition against stored player data. A missing key, an unparsable
    /// value or an unhandled operator always yields false.
    /// </summary>
    public class TestConditionHandler
	{
		public delegate bool ConditionHandler(string key, ConditionOperator op, string value);
		
		/// <summary>
		/// Keyed by condition key, not by condition type; only CheckCustomCondition reads it.
		/// </summary>
		private Dictionary<string, ConditionHandler> customHandlers = new Dictionary<string, ConditionHandler>();
		private Dictionary<ConditionType, ConditionHandler> handlerLookup;
		
		
		internal TestConditionHandler()
		{
			handlerLookup = new Dictionary<ConditionType, ConditionHandler>
			{
				{ConditionType.Integer, CheckIntegerCondition},
				{ConditionType.Boolean, CheckBooleanCondition},
				{ConditionType.Float, CheckFloatCondition},
				{ConditionType.DateTime, CheckDateTimeCondition},
                {ConditionType.Long, CheckLongCondition },
                {ConditionType.Custom, CheckCustomCondition }
			};
		}

		/// <summary>
		/// A type with no entry in the map is logged as an error and never reaches a typed check.
		/// </summary>
		internal bool CheckCondition(TestCondition condition)
		{
			if(handlerLookup.ContainsKey(condition.type))
				return handlerLookup[condition.type](condition.key, condition.opr, condition.value);

            Debug.LogError(string.Format("[TestConditionHandler] Unsupported condition type '{0}'", condition.type));
			return false;
		}

		public void RegisterCustomHandler(string key, ConditionHandler handler)
		{
			// Registering again under the same key replaces the earlier handler.
			if (customHandlers.ContainsKey(key))
				customHandlers[key] = handler;
			else
				customHandlers.Add(key, handler);
		}


		private bool CheckIntegerCondition(string key, ConditionOperator op, string value)
		{
			if (MKUserData.HasKey(key))
			{
				int data = MKUserData.GetInt(key);
				int val = 0;

				// This overload parses with the current culture. A value outside the int range,
				// such as "3000000000", fails to parse and the condition is false. Example: stored
				// 7, value "5", GreaterThan gives 7 > 5, which is true.
				if (Int32.TryParse(value, out val))
				{
					switch (op)
					{
						case ConditionOperator.Equal:
							return data == val;
						case ConditionOperator.NotEqual:
							return data != val;
						case ConditionOperator.GreaterThan:
							return data > val;
						case ConditionOperator.LessThan:
							return data < val;
					}
				}
			}

			return false;
		}

		private bool CheckBooleanCondition(string key, ConditionOperator op, string value)
		{
			if (MKUserData.HasKey(key))
			{
				bool data = MKUserData.GetBool(key);
				bool val = false;

				// Boolean.TryParse accepts "true" or "false" in any letter case, so "True" parses
				// but "1" does not.
				if (Boolean.TryParse(value, out val))
				{
					switch (op)
					{
						case ConditionOperator.Equal:
							return data == val;
						// Booleans have no order, so GreaterThan and LessThan are treated as
						// NotEqual.
						case ConditionOperator.GreaterThan:
						case ConditionOperator.LessThan:
						case ConditionOperator.NotEqual:
							return data != val;
					}
				}
			}

			return false;
		}

		private bool CheckFloatCondition(string key, ConditionOperator op, string value)
		{
			if (MKUserData.HasKey(key))
			{
				float data = MKUserData.GetFloat(key);
				float val = 0f;

				// The invariant culture makes "1.5" parse the same on every device locale.
				// AllowThousands lets "1,000.5" parse as 1000.5.
				if (Single.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
				{
					switch (op)
					{
						case ConditionOperator.Equal:
							return data == val;
						case ConditionOperator.NotEqual:
							return data != val;
						case ConditionOperator.GreaterThan:
							return data > val;
						case ConditionOperator.LessThan:
							return data < val;
					}
				}
			}

			return false;
		}

		private bool CheckDateTimeCondition(string key, ConditionOperator op, string value)
		{
			if (MKUserData.HasKey(key))
			{
				DateTime data = MKUserData.GetDateTime(key);
				DateTime val = DateTime.MinValue;

				// The parse uses the invariant culture and DateTimeStyles.None. The comparison
				// then uses ticks only and ignores DateTime.Kind, so a stored UTC time and a
				// parsed local time with the same digits compare as equal.
				if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out val))
				{
					switch (op)
					{
						case ConditionOperator.Equal:
							return data == val;
						case ConditionOperator.NotEqual:
							return data != val;
						case ConditionOperator.GreaterThan:
							return data > val;
						case ConditionOperator.LessThan:
							return data < val;
					}
				}
			}

			return false;
		}

		private bool CheckLongCondition(string key, ConditionOperator op, string value)
		{
			if (MKUserData.HasKey(key))
			{
				long data = MKUserData.GetLong(key);
				long val = 0;

				// Covers values beyond the int range, for example "3000000000", which the Integer
				// check cannot parse.
				if (long.TryParse(value, out val))
				{
					switch (op)
					{
						case ConditionOperator.Equal:
							return data == val;
						case ConditionOperator.NotEqual:
							return data != val;
						case ConditionOperator.GreaterThan:
							return data > val;
						case ConditionOperator.LessThan:
							return data < val;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The condition key selects the registered handler; an unregistered key yields false.
		/// </summary>
		private bool CheckCustomCondition(string key, ConditionOperator op, string value)
		{
			// The key selects the handler and is also passed to it, so one handler registered
			// under several keys can tell them apart.
			if (customHandlers.ContainsKey(key))
				return customHandlers[key](key, op, value);

			return false;
		}
    }
}
