/*
 * Derives a short machine code from up to six hardware and network sources, holding a lock on
 * ConfigLock so that only one call runs the body at a time. The sections always run in a fixed
 * order: domain, CPU ID, disk, BIOS, drive, then host name. An enabled section MD5-hashes the
 * UTF-16 text of its source and appends two formatted bytes of that hash. A disabled section
 * instead hashes the key built so far, so its bytes depend on every earlier section, and
 * reordering the sections changes the result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Management;
using System.Text;
using System.Security.Cryptography;
namespace Licensing {
	#region Internal class DecryptingLicenseProvider
	internal partial class DecryptingLicenseProvider : LicenseProvider {
	/// <summary>
	/// This method accepts six arguments and returns the serial number of
	/// the machine based on the results.
	/// </summary>
		/// <param name="useCpuId">
		/// If <code>true</code>, it returns the serial number based on the
		/// CPUID value.
		/// </param>
		/// <param name="useDiskSerial">
		/// If <code>true</code>, result is based on the disk physical
		/// serial number.
		/// </param>
		/// <param name="useBiosSerial">
		/// If <code>true</code>, result is based on the BIOS serial
		/// number.
		/// </param>
		/// <param name="useDriveSerial">
		/// If <code>true</code>, result is based on C:-drive serial
		/// number.
		/// </param>
		/// <param name="useDomainName">
		/// If <code>true</code>, result is based on the DNS domain name of
		/// the network the local machine is on.
		/// </param>
		/// <param name="useHostName">
		/// If <code>true</code>, result is based on the host name of the
		/// machine.
		/// </param>
		/// <returns>
		/// Serial number of the machine.
		/// </returns>
		internal static String ComputeHardwareKey(Boolean useCpuId, Boolean useDiskSerial, Boolean useBiosSerial, Boolean useDriveSerial, Boolean useDomainName, Boolean useHostName) { lock(ConfigLock) {
			// Built up section by section; the domain step below assigns rather than appends, so
			// it always sets the starting text.
			String key = "";
			// One MD5 instance serves every section; each ComputeHash call returns a new 16-byte
			// array, so byte indices 0 to 15 are valid.
			MD5 md5 = new MD5CryptoServiceProvider();
			if(useDomainName) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetDomainName()));
				// Takes bytes 3 and 11 of the domain hash, formats each with a loaded format
				// string, then appends a third loaded string; every enabled section below takes
				// the same bytes 3 and 11.
				key = hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26426)); key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26434)) + ResourceStrings.Messages.LoadConfigString(26442);
			} else
				key = ResourceStrings.Messages.LoadConfigString(26448);
			if(useCpuId) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetCpuId()));
				key += hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26462)); key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26470)) + ResourceStrings.Messages.LoadConfigString(26478);
			} else {
				// Hashes the key so far instead of a hardware value, so the bytes taken here (6
				// and 7) change whenever the domain choice changes.
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(key));
				key += hash[6].ToString(ResourceStrings.Messages.LoadConfigString(26484)); key += hash[7].ToString(ResourceStrings.Messages.LoadConfigString(26492)) + ResourceStrings.Messages.LoadConfigString(26500);
			}
			if(useDiskSerial) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetDiskSerial()));
				key += hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26506)); key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26514)) + ResourceStrings.Messages.LoadConfigString(26522);
			} else {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(key));
				// Each disabled section takes its own byte pair, here 15 and 7, from a hash of a
				// key that is longer than the one the section before it hashed.
				key += hash[15].ToString(ResourceStrings.Messages.LoadConfigString(26528)); key += hash[7].ToString(ResourceStrings.Messages.LoadConfigString(26536)) + ResourceStrings.Messages.LoadConfigString(26544);
			}
			if(useBiosSerial) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetBiosSerial()));
				key += hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26550)); key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26558)) + ResourceStrings.Messages.LoadConfigString(26566);
			} else {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(key));
				key += hash[2].ToString(ResourceStrings.Messages.LoadConfigString(26572)); key += hash[14].ToString(ResourceStrings.Messages.LoadConfigString(26580)) + ResourceStrings.Messages.LoadConfigString(26588);
			}
			if(useDriveSerial) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetDriveSerial()));
				key += hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26594)); key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26602)) + ResourceStrings.Messages.LoadConfigString(26610);
			} else {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(key));
				key += hash[1].ToString(ResourceStrings.Messages.LoadConfigString(26616)); key += hash[9].ToString(ResourceStrings.Messages.LoadConfigString(26624)) + ResourceStrings.Messages.LoadConfigString(26632);
			}
			if(useHostName) {
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(GetHostName()));
				// The last section appends only its two formatted bytes, with no trailing third
				// string.
				key += hash[3].ToString(ResourceStrings.Messages.LoadConfigString(26638));
				key += hash[11].ToString(ResourceStrings.Messages.LoadConfigString(26646));
			} else {
				// Hashes the whole key built by the five earlier sections, so this pair (bytes 6
				// and 8) reflects every earlier switch.
				Byte[] hash =
					md5.ComputeHash(Encoding.Unicode.GetBytes(key));
				key += hash[6].ToString(ResourceStrings.Messages.LoadConfigString(26654)); key += hash[8].ToString(ResourceStrings.Messages.LoadConfigString(26662));
			}
			return key;
		} }
	}
	#endregion Internal class DecryptingLicenseProvider
}
