/*
 * Builds a device token that changes daily: the MD5 hash of day*10 + month*100 + two-digit
 * year*1000, followed by the device's unique identifier.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace UnityHelpers {
	public class TokenHelper {
		public TokenHelper() {}

		public static string Create() {
			string deviceString = SystemInfo.deviceUniqueIdentifier;
			int day = DateTime.Now.Day;
			int month = DateTime.Now.Month;
			int year = DateTime.Now.Year % 100;
			string baseStr = day*10 + month*100 + year*1000 + deviceString;

			using (MD5 md5Hash = MD5.Create()){
				return MD5Helper.GetMd5Hash(md5Hash, baseStr);
			}
		}
	}
}
