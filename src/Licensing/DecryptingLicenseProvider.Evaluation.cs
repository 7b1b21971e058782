/*
 * Enforces an evaluation period through three timer callbacks that share one lock. One moves a
 * stored timestamp forward and checks it against an end date, one adds up elapsed days against a
 * trial length, and one counts runs against a limit. On each tick a callback encrypts its state
 * and writes it to a registry value, to a license file beside the assembly and to a file under the
 * common application data folder, ignoring any failure. Once its limit is passed, it marks the
 * evaluation expired through EvaluationMonitor, stops its own timer, may show a templated message
 * and, when policy.AllowUpdates is set, ends the process. Nested helpers also wrap a key in a
 * License object and load RSA key parts from XML.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;
using IntelliLock.Licensing;
using ProcessMemory;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// The attribute makes LicenseManager use DecryptingLicenseProvider for this class.
		/// </summary>
		[LicenseProvider( typeof( DecryptingLicenseProvider ) )] 
		private class LicenseValidator
		{
			private  void ValidateLicense()
			{
				// LicenseManager.Validate throws LicenseException when no valid license is granted
				// for KeyVerifier, so a failure reaches the caller only as that exception.
				LicenseManager.Validate( typeof( KeyVerifier ) ); 
			}
		}

		/// <summary>
		/// A minimal License that keeps the owner and key it was created with and returns the key
		/// unchanged from LicenseKey; it holds nothing to release, so Dispose is empty.
		/// </summary>
		private class EvaluationLicense : System.ComponentModel.License
		{
			private object owner;
			private string key;
        
			public EvaluationLicense( object owner , string key )
			{
				this.owner = owner;
				this.key = key;          
			}

			public override string LicenseKey
			{
				get
				{
					return key;
				}
			}

			public override void Dispose()
			{
				
			}
		}

		internal partial class PkcsRsaAlgorithm : RSA
		{
			// Defaults
			private const int KeyFormatV1 = 1;
			private const int KeyFormatV2 = 2;

			// Member variables
			private static byte[] ePcTritH7;
			private static byte[] Sha1DigestInfoHeader;

			/// <summary>
			/// Key size in bytes: 256 by default, or keySize / 8, so 1024 gives 128 and a size not
			/// divisible by 8 is truncated, e.g. 1020 gives 127.
			/// </summary>
			private int KeyByteLength;
			/// <summary>
			/// Key parts filled by FromXmlString; each one stays null when its element is absent
			/// from the XML.
			/// </summary>
			private BigNumber modulus;
			private BigNumber exponent;
			private BigNumber primeP;
			private BigNumber primeQ;
			private BigNumber exponentDP;
			private BigNumber exponentDQ;
			private BigNumber coefficientQInv;
			private BigNumber privateD;

			// Constructors
			public PkcsRsaAlgorithm()
			{
				KeyByteLength = 256; 
			}
        
			public PkcsRsaAlgorithm( int keySize )
			{
				KeyByteLength = keySize / 8; 
			}


			// Methods
			public override void FromXmlString( string xmlString )
			{
				StringReader stringReader = new StringReader( xmlString );
				XmlTextReader reader = new XmlTextReader( stringReader );
				
				// Clears every part first so that values from an earlier key never mix with the
				// new one.
				modulus = exponent = primeP = primeQ = exponentDP = exponentDQ = coefficientQInv = privateD = null;
				
				while( true )
				{
					// MoveToContent skips whitespace, comments and processing instructions and
					// returns the type of the node it stops on; None means the input is exhausted,
					// which is the only normal way out of the loop.
					switch( reader.MoveToContent() )
					{
						case XmlNodeType.None:
							return;
						case XmlNodeType.Element:
                 
							string elementName = reader.Name;
                
							// Each call tries one element name taken from LoadConfigString against
							// the current element; a true result restarts the loop at the next
							// node.
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34014 ) , ref modulus ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34032 ) , ref exponent ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34052 ) , ref primeP ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34058 ) , ref primeQ ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34064 ) , ref exponentDP ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34072 ) , ref exponentDQ ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34080 ) , ref coefficientQInv ) )
								continue;
							if( ReadXmlNumber( reader , elementName , ProcessMemoryAccess.LoadConfigString( 34100 ) , ref privateD ) )
								continue;

							// An element that matches none of the names has its text content
							// skipped with ReadString, so reading can go on.
							reader.ReadString();
                      
							continue;
						case XmlNodeType.EndElement:
							// Consumes closing tags, such as the one of the enclosing root
							// element.
							reader.ReadEndElement();
                 
							continue;
							
					}
					// Reached only for node types other than None, Element and EndElement, such as
					// stray text or CDATA.
					break;
				}
				
				// If we get here, then the XML wasn't what was expected.
				throw new ArgumentException();
				
			}
		}
		
		private partial class DataState
		{
			/// <summary>
			/// Timer callback that moves a stored timestamp forward and ends the evaluation once
			/// that timestamp reaches policy.NextCheckDate. SyncLock is shared with the other timer
			/// callbacks, so their writes to the same files never interleave. The Enter overload
			/// with lockTaken lets finally release the lock only if it was really taken.
			/// </summary>
			internal  void OnTimerTick( object timerState )
			{	
				bool lockTaken = false;
				object lockObject = null;
				try
				{
					System.Threading.Monitor.Enter( lockObject = DecryptingLicenseProvider.SyncLock , ref lockTaken );
					// The stored IssueDate only moves forward: if the clock reads earlier than it,
					// nothing is written, and the older value is used for the expiry test below.
					if( DateTime.Compare( System.DateTime.Now , state.IssueDate ) >= 0 )
					{
						state.IssueDate = System.DateTime.Now;		   
						try
						{
							// The key path is the lookup root plus LicenseKey2 plus a configured
							// suffix.
							string keyRoot = DecryptingLicenseProvider.LicenseKeys.LookupKey01;
							string keyPath = DecryptingLicenseProvider.LicenseKey2 + ProcessMemoryAccess.LoadConfigString( 33978 );
									
							RegistryKey hive = Registry.CurrentUser;
							// IsLegacyWindows selects HKEY_LOCAL_MACHINE instead of
							// HKEY_CURRENT_USER, and each lookup below repeats the same choice.
							if( DecryptingLicenseProvider.IsLegacyWindows() ) hive = Registry.LocalMachine;
							RegistryKey subKey = hive.OpenSubKey( keyRoot + keyPath , false );
							// A missing key is created here, and the key is then reopened writable
							// below, because the first handle was opened read-only.
							if( subKey == null )
							{
								hive = Registry.CurrentUser;
								if( IsLegacyWindows() ) hive = Registry.LocalMachine;
								subKey = hive.CreateSubKey( keyRoot + keyPath );
							}
                    
							hive = Registry.CurrentUser;
							if( IsLegacyWindows() ) hive = Registry.LocalMachine;
							subKey = hive.OpenSubKey( keyRoot + keyPath , true );
							if( subKey != null )
							{ 
								// Stores the output of state.Encrypt with keyBytes and dataBytes
								// as a registry value; any failure in this block is swallowed, so
								// the two file copies are still attempted.
								subKey.SetValue( ProcessMemoryAccess.LoadConfigString( 33984 ) , ( object ) state.Encrypt( keyBytes , dataBytes ) );
								subKey.Close();
							}
						}
						catch{}

						try
						{
							// Writes a second copy into the assembly's directory, but only when
							// the resolved location is non-empty and names an existing file.
							if( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString().Length > 0 && File.Exists( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) ) DecryptingLicenseProvider.WriteLicenseFile( Path.GetDirectoryName( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) , DecryptingLicenseProvider.ProductVersion , state.Encrypt( keyBytes , dataBytes ) );
						}
						catch{}	
				
						try
						{
							// Third copy under the common application data folder; FileMode.Create
							// truncates an older file, and the text is written as UTF-16 bytes.
							FileStream stream = new FileStream( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + LicenseKeys.LookupKey03 + DecryptingLicenseProvider.ProductVersion , System.IO.FileMode.Create , System.IO.FileAccess.ReadWrite );
							byte[] buffer = System.Text.Encoding.Unicode.GetBytes( state.Encrypt( keyBytes , dataBytes ) );
							stream.Write( buffer , 0 , buffer.Length );
							stream.Close();
						}
						catch{}						  
					}
					// A tick counts as a hit once the stored time reaches NextCheckDate. The hit
					// is also added to the CacheState instance, when one exists, so both
					// date-based checks advance together.
					if( state.IssueDate >= policy.NextCheckDate )
					{
						if( DecryptingLicenseProvider.CacheState.instance != null ) DecryptingLicenseProvider.CacheState.instance.hitCount++;
						hitCount++;
						// With extensions allowed, expiry acts only on the tick where hitCount
						// equals threshold, e.g. threshold 3 acts on the third hit; without them,
						// the first hit acts.
						if( ( policy.AllowExtensions && threshold == hitCount ) || ( !policy.AllowExtensions && hitCount > 0 ) )
						{
							try
							{
								// Sets the expired status and saves it to disk or to an external
								// assembly, depending on where EvaluationMonitor keeps its data,
								// then stops this timer so no further ticks run.
								EvaluationMonitor.Instance().SetStatus( LicenseStatus.EvaluationExpired );
								if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.HDD ) EvaluationMonitor.Instance().SaveToDisk( EvaluationMonitor.Instance().GetLicenseData() );
								if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.ExternalAssembly ) EvaluationMonitor.Instance().SaveToAssembly( EvaluationMonitor.Instance().GetLicenseData() );
								checkTimer.Dispose();
						
								if( policy.AllowSnapshots )
								{
									// policy.ProductCode serves as the message template; its two
									// placeholders receive the end date and the current time.
									string message = policy.ProductCode;
									message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey17 , policy.NextCheckDate.ToString() );
									message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey18 , System.DateTime.Now.ToString() );
							
									if( policy.AllowUpdates )
									{
										// When the process is to end, a fallback timer calls
										// ExitTimer.Terminate first after 90 seconds and then
										// every 30 seconds, and input to the main window is
										// disabled while the message is shown.
										DecryptingLicenseProvider.ExitTimer.timer = new System.Threading.Timer( new System.Threading.TimerCallback( new DecryptingLicenseProvider.ExitTimer().Terminate ) , null , 90000 , 30000 );
										try{DecryptingLicenseProvider.EnableWindow( Process.GetCurrentProcess().MainWindowHandle , false );}catch{}
									}
									DecryptingLicenseProvider.ShowMessage( message );
								}

								if( policy.AllowUpdates ) 
								{
									// After the message returns, or at once when no message is
									// shown, the process ends with exit code 1; return leaves
									// through finally, which releases the lock.
									try{DecryptingLicenseProvider.TerminateProcess( DecryptingLicenseProvider.GetCurrentProcess() , 1 );}catch{}
									return;
								}
							}
							catch{}
						}
					}
				}
				finally
				{
					if( lockTaken ) System.Threading.Monitor.Exit( lockObject );
				}
			}
		}
		
		/// <summary>
		/// Day-based trial check: its tick adds the whole days elapsed since a stored date to a
		/// used-day count, and expires the trial once that count exceeds policy.TrialLength.
		/// </summary>
		private class CacheState
		{
			internal System.Threading.Timer checkTimer;
			/// <summary>
			/// Hit count at which expiry acts when policy.AllowExtensions is set; hitCount counts
			/// ticks past the trial length, plus those added by DataState.
			/// </summary>
			internal int hitThreshold;
			internal int hitCount;
			internal static DecryptingLicenseProvider.CacheState instance;
			
			private KeyVerifier policy;
			private LicenseData2 licenseData;
			private Type assemblyType;
			private byte[] keyBytes;
			private byte[] dataBytes;
			
			public  CacheState( KeyVerifier policy , LicenseData2 licenseData , Type assemblyType , byte[] keyBytes , byte[] dataBytes )
			{
				this.keyBytes = new byte[0];
				this.dataBytes = new byte[0];
				this.policy = policy;
				this.licenseData = licenseData;
				this.assemblyType = assemblyType;
				this.keyBytes = keyBytes;
				this.dataBytes = dataBytes;
			}
		
			public  void ReleaseTimer()
			{ 
				// Clearing instance also stops DataState from adding its hits to this object.
				if( checkTimer != null ) checkTimer.Dispose();
				instance = null;
			}
		
			internal void OnTimerTick( object timerState )
			{
				bool lockTaken = false;
				object lockObject = null;
				try
				{
					System.Threading.Monitor.Enter( lockObject = DecryptingLicenseProvider.SyncLock , ref lockTaken );
					// licenseData.LicenseType holds the used-day count, and ExpiryDate holds the
					// day the count was last advanced. The test is true whenever at least one
					// whole day separates now from ExpiryDate, in either direction.
					int usedDays = licenseData.LicenseType;
					if( usedDays !=  licenseData.LicenseType + System.Math.Abs( System.DateTime.Now.Subtract( licenseData.ExpiryDate ).Days ) )
					{
						// Example: count 4 with ExpiryDate three days and two hours ago gives Days
						// of 3, so the count becomes 7 and ExpiryDate becomes today at midnight.
						// Math.Abs makes a clock set back also add days, and Days truncates, so 23
						// hours adds nothing.
						licenseData.LicenseType += System.Math.Abs( System.DateTime.Now.Subtract( licenseData.ExpiryDate ).Days );
						System.DateTime today = new System.DateTime( System.DateTime.Now.Year , System.DateTime.Now.Month , DateTime.Now.Day );
						licenseData.ExpiryDate = today;
						IntelliLock.Licensing.EvaluationMonitor.Instance().SetUsedDays( licenseData.LicenseType );
		
						try
						{
							// Same three-copy store as in DataState, under its own configured key
							// path and value name.
							string keyRoot = DecryptingLicenseProvider.LicenseKeys.LookupKey01;
							string keyPath = DecryptingLicenseProvider.LicenseKey2 + ProcessMemoryAccess.LoadConfigString( 33990 );
									
							RegistryKey hive = Registry.CurrentUser;
							if( DecryptingLicenseProvider.IsLegacyWindows() ) hive = Registry.LocalMachine;
							RegistryKey subKey = hive.OpenSubKey( keyRoot + keyPath , false );
							if( subKey == null )
							{
								hive = Registry.CurrentUser;
								if( IsLegacyWindows() ) hive = Registry.LocalMachine;
								subKey = hive.CreateSubKey( keyRoot + keyPath );
							}
								
							hive = Registry.CurrentUser;
							if( IsLegacyWindows() ) hive = Registry.LocalMachine;
							subKey = hive.OpenSubKey( keyRoot + keyPath , true );
							if( subKey != null )
							{ 
								subKey.SetValue( ProcessMemoryAccess.LoadConfigString( 33996 ) , ( object ) licenseData.Encrypt( keyBytes , dataBytes ) );
								subKey.Close();
							}
						}
						catch{}
		
		
						try
						{
							if( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString().Length > 0 && File.Exists( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) ) DecryptingLicenseProvider.WriteLicenseFile( Path.GetDirectoryName( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) , DecryptingLicenseProvider.ProductVersion , licenseData.Encrypt( keyBytes , dataBytes ) );
						}
						catch{}
							
						try
						{
							FileStream stream = new FileStream( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + LicenseKeys.LookupKey03 + DecryptingLicenseProvider.ProductVersion , System.IO.FileMode.Create , System.IO.FileAccess.ReadWrite );
							byte[] buffer = System.Text.Encoding.Unicode.GetBytes( licenseData.Encrypt( keyBytes , dataBytes ) );
							stream.Write( buffer , 0 , buffer.Length );
							stream.Close();
						}
						catch{}							
					}
					
					// The trial ends on the first tick where the count exceeds TrialLength, e.g.
					// day 31 of a 30-day trial; the hit is also added to DataState's instance when
					// one exists.
					if( licenseData.LicenseType > policy.TrialLength )
					{
						if( DecryptingLicenseProvider.DataState.instance != null ) DecryptingLicenseProvider.DataState.instance.hitCount++;
						hitCount++;
						if( ( policy.AllowExtensions && hitThreshold == hitCount ) || ( !policy.AllowExtensions && hitCount > 0 ) )
						{
							try
							{
								// Same expiry steps as in DataState: the status is saved and this
								// timer is stopped.
								IntelliLock.Licensing.EvaluationMonitor.Instance().SetStatus( IntelliLock.Licensing.LicenseStatus.EvaluationExpired );
								if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.HDD ) IntelliLock.Licensing.EvaluationMonitor.Instance().SaveToDisk( EvaluationMonitor.Instance().GetLicenseData() );
								if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.ExternalAssembly ) IntelliLock.Licensing.EvaluationMonitor.Instance().SaveToAssembly( EvaluationMonitor.Instance().GetLicenseData() );
								checkTimer.Dispose();
								
								if( policy.AllowHistory )
								{
									// Inside this branch the difference is always negative, so the
									// clamp yields 0.
									int remainingDays = policy.TrialLength - licenseData.LicenseType;
									if( remainingDays < 0 ) remainingDays = 0;
										
									// policy.ContactEmail serves as the message template; its
									// placeholders receive the used days, the trial length and the
									// remaining days.
									string message = policy.ContactEmail;
									message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey13 , licenseData.LicenseType.ToString() );
									message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey16 , policy.TrialLength.ToString() );
									message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey14 , remainingDays.ToString() );
																			 
									if( policy.AllowUpdates )
									{
										DecryptingLicenseProvider.ExitTimer.timer = new System.Threading.Timer( new System.Threading.TimerCallback( new DecryptingLicenseProvider.ExitTimer().Terminate ) , null , 90000 , 30000 );
										try{DecryptingLicenseProvider.EnableWindow( Process.GetCurrentProcess().MainWindowHandle , false );}catch{}
									}
									DecryptingLicenseProvider.ShowMessage( message );
								}
								if( policy.AllowUpdates ) 
								{
									try{DecryptingLicenseProvider.TerminateProcess( DecryptingLicenseProvider.GetCurrentProcess() , 1 );}catch{}
									return;
								}
							}
							catch{}
						}	
					}
				}
				finally
				{
					if( lockTaken ) System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		/// <summary>
		/// Run-count check: each tick adds one to licenseData.ProductVersion, reports it with
		/// SetRunCount, stores all three copies, and expires the evaluation once the count reaches
		/// policy.TimeoutSeconds. It has no hit threshold, so the limit acts on the very tick it is
		/// reached.
		/// </summary>
		private class StepState
		{
			internal System.Threading.Timer checkTimer;
			internal static DecryptingLicenseProvider.StepState instance;
			
			private KeyVerifier policy;
			private LicenseData2 licenseData;
			private Type assemblyType;
			private byte[] keyBytes;
			private byte[] dataBytes;

			public  void ReleaseTimer()
			{ 
				// Stops the timer and clears the static instance.
				if( checkTimer != null ) checkTimer.Dispose();
				instance = null;
			}
		
			public StepState( KeyVerifier policy , LicenseData2 licenseData , Type assemblyType , byte[] keyBytes , byte[] dataBytes )
			{
				this.keyBytes = new byte[0];
				this.dataBytes = new byte[0];
				this.policy = policy;
				this.licenseData = licenseData;
				this.assemblyType = assemblyType;
				this.keyBytes = keyBytes;
				this.dataBytes = dataBytes;
			}
		
			internal  void OnTimerTick( object timerState )
			{
				bool lockTaken = false;
				object lockObject = null;
				try
				{
					System.Threading.Monitor.Enter( lockObject = DecryptingLicenseProvider.SyncLock , ref lockTaken );
					// Every tick counts, including the one that triggers expiry, and the new count
					// is stored before the limit test.
					licenseData.ProductVersion++;
					IntelliLock.Licensing.EvaluationMonitor.Instance().SetRunCount( licenseData.ProductVersion );
		
					try
					{
						string keyRoot = DecryptingLicenseProvider.LicenseKeys.LookupKey01;
						string keyPath = DecryptingLicenseProvider.LicenseKey2 + ProcessMemoryAccess.LoadConfigString( 34002 );
									
						RegistryKey hive = Registry.CurrentUser;
						if( DecryptingLicenseProvider.IsLegacyWindows() ) hive = Registry.LocalMachine;
						RegistryKey subKey = hive.OpenSubKey( keyRoot + keyPath , false );
						if( subKey == null )
						{
							hive = Registry.CurrentUser;
							if( IsLegacyWindows() ) hive = Registry.LocalMachine;
							subKey = hive.CreateSubKey( keyRoot + keyPath );
						}
						
						hive = Registry.CurrentUser;
						if( IsLegacyWindows() ) hive = Registry.LocalMachine;
						subKey = hive.OpenSubKey( keyRoot + keyPath , true );
						if( subKey != null )
						{ 
							subKey.SetValue( ProcessMemoryAccess.LoadConfigString( 34008 ) , ( object ) licenseData.Encrypt( keyBytes , dataBytes ) );
							subKey.Close();
						}
					}
					catch{}
		
					try
					{
						if( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString().Length > 0 && File.Exists( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) ) DecryptingLicenseProvider.WriteLicenseFile( Path.GetDirectoryName( ProcessMemoryAccess.ResolveAssemblyLocation( assemblyType.Assembly ).ToString() ) , DecryptingLicenseProvider.ProductVersion , licenseData.Encrypt( keyBytes , dataBytes ) );
					}
					catch{}	
				
					try
					{
						FileStream stream = new FileStream( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + LicenseKeys.LookupKey03 + DecryptingLicenseProvider.ProductVersion , System.IO.FileMode.Create , System.IO.FileAccess.ReadWrite );
						byte[] buffer = System.Text.Encoding.Unicode.GetBytes( licenseData.Encrypt( keyBytes , dataBytes ) );
						stream.Write( buffer , 0 , buffer.Length );
						stream.Close();
					}
					catch{}						
					
					// Example: with TimeoutSeconds 10, the tenth tick sets the status, stops the
					// timer and may end the process.
					if( licenseData.ProductVersion >= policy.TimeoutSeconds )
					{
						IntelliLock.Licensing.EvaluationMonitor.Instance().SetStatus( IntelliLock.Licensing.LicenseStatus.EvaluationExpired );
						if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.HDD ) IntelliLock.Licensing.EvaluationMonitor.Instance().SaveToDisk( EvaluationMonitor.Instance().GetLicenseData() );
						if( EvaluationMonitor.Instance().GetLocation() == LicenseLocation.ExternalAssembly ) IntelliLock.Licensing.EvaluationMonitor.Instance().SaveToAssembly( EvaluationMonitor.Instance().GetLicenseData() );
						checkTimer.Dispose();
					
						if( policy.AllowNotifications )
						{
							// Inside this branch the count is at least the limit, so the clamp
							// yields 0.
							int remainingRuns = policy.TimeoutSeconds - licenseData.ProductVersion;
							if( remainingRuns < 0 ) remainingRuns = 0;
							// policy.Language serves as the message template; its placeholders
							// receive the runs used, the limit and the remaining runs.
							string message = policy.Language;
							message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey23 , licenseData.ProductVersion.ToString() );
							message = message.Replace( DecryptingLicenseProvider.LicenseKeys.StepLimitKey , policy.TimeoutSeconds.ToString() );
							message = message.Replace( DecryptingLicenseProvider.LicenseKeys.LookupKey15 , remainingRuns.ToString() );
						
							if( policy.AllowUpdates )
							{
								DecryptingLicenseProvider.ExitTimer.timer = new System.Threading.Timer( new System.Threading.TimerCallback( new DecryptingLicenseProvider.ExitTimer().Terminate ) , null , 90000 , 30000 );
								try{DecryptingLicenseProvider.EnableWindow( Process.GetCurrentProcess().MainWindowHandle , false );}catch{}
							}
							DecryptingLicenseProvider.ShowMessage( message );
						}
						if( policy.AllowUpdates ) 
						{
							// Ends the process with exit code 1; failures are ignored, and the
							// lock is still released in finally.
							try{DecryptingLicenseProvider.TerminateProcess( DecryptingLicenseProvider.GetCurrentProcess() , 1 );}catch{}
						}
					}
				}
				finally
				{
					if( lockTaken ) System.Threading.Monitor.Exit( lockObject );
				}
			}
		}
	}
}
