/*
 * Keeps the app's settings in a local SQLite store, opened with a path and password from Defaults,
 * and hands typed values from it to other managers. InitAsync opens the store on a worker thread,
 * then seeds or repairs three JSON-valued settings (login, server endpoint, client endpoint), and
 * sets ManagerIsInit only when both steps succeed. Reads and writes go through GetSettings and
 * UpdateSetting, which turn exceptions into a failed SqliteMessage instead of throwing.
 * GetMilestoneLoginObject and GetHubUrl pick one setting by id and deserialize it. LocalSqliteDb
 * is only assigned in InitSQLlite, so InitAsync must run before any other data call.
 */
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using System;
using System.Linq;
using System.Threading.Tasks;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Models;
using System.Collections.Generic;
using System.Reflection;

namespace welnoTia.Milestone.Federated.Shared.Managers {
	public class DataManager : IDataManager, IInitClose {
		private IMasterManager master;
		/// <summary>
		/// Assigned only by InitSQLlite; before that, every data method dereferences null and its
		/// catch block reports the NullReferenceException as a failed _msg.
		/// </summary>
		private Sqlite LocalSqliteDb;
		
		public DataManager (IMasterManager _masterManager) {   
			this.master = _masterManager;
		}
		
		/// <summary>
		/// Set true only at the end of a fully successful InitAsync and reset by Close; nothing in
		/// this class checks it before serving data.
		/// </summary>
		public bool ManagerIsInit { get; set; }
		
		public async Task<bool> InitAsync () {
			// Cleared first so that a repeated InitAsync which fails reports false rather than a
			// stale true.
			ManagerIsInit = false;
			SqliteMessage _msg = new SqliteMessage();
			try {
				master.Logger.LogEvent (LogPriority.LOW_LEVEL, "starting..", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
				// The SQLite work is synchronous, so it runs on the thread pool; _msg is captured
				// by the lambda and, on failure, holds the message of whichever step failed.
				await Task.Run(()=> {
					if(InitSQLlite(out _msg)) {
						if(CheckSettings(out _msg)){
							ManagerIsInit = true;
						} else {
							master.Logger.LogError("Error initializon SQlite", _msg, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);								
						}
					} else {
						master.Logger.LogError("Error initializon SQlite", _msg, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
					}
				});				
			} catch ( Exception ex ) {
				// The two init steps catch their own exceptions, so only failures from logging or
				// Task.Run itself land here.
				master.Logger.LogError (ex, "", MethodBase.GetCurrentMethod().DeclaringType.Name,	MethodBase.GetCurrentMethod().Name, false );
			}		
			return ManagerIsInit;
		}

		/// <summary>
		/// Only logs and clears ManagerIsInit; LocalSqliteDb stays assigned, so data calls after
		/// Close still reach the store.
		/// </summary>
		public void Close() {
			try {
				master.Logger.LogEvent (LogPriority.LOW_LEVEL, "closing..", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

			} catch ( Exception ex ) {
				master.Logger.LogError (ex, "", MethodBase.GetCurrentMethod().DeclaringType.Name,	MethodBase.GetCurrentMethod().Name, false );
			}
			this.ManagerIsInit = false;
		}

		/// <summary>
		/// Any constructor or init exception is copied into _msg with its inner message, so callers
		/// only ever see false plus a filled _msg, never a throw.
		/// </summary>
		private bool InitSQLlite(out SqliteMessage _msg) {
			_msg = new SqliteMessage ();
			try {
				LocalSqliteDb = new Sqlite (Defaults.SettingsDbPath, Defaults.LocalSCSqliteDbPassword);
				LocalSqliteDb.InitSettingsDb(out _msg);
				if(_msg.Success == false) {
					return false;
				}
				return true;
			} catch (Exception ex) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
				return false;
			}
		}

		/// <summary>
		/// Seeds or repairs the three known settings. A null or empty list gets all three written
		/// at once from the Defaults addresses; a non-empty list is checked setting by setting and
		/// only broken ones are rewritten. Returns false when the read fails, when a write fails,
		/// or when stored JSON cannot be parsed, since the deserializer throws and the catch fills
		/// _msg.
		/// </summary>
		private bool CheckSettings(out SqliteMessage _msg) {
			_msg = new SqliteMessage ();
			try {
				List<SettingsDbObject> savedSettings = LocalSqliteDb.GetSettings(out _msg);
				if(_msg.Success) {
				
					// Fresh store: each value is a JSON object holding just a ServerAddress, keyed
					// by the Defaults id turned into a string.
					if (savedSettings == null || savedSettings.Count == 0) {
						List<SettingsDbObject> settings = new List<SettingsDbObject>();
						
						string MilestoneLoginSettingValue = JsonConvert.SerializeObject (new MilestoneLoginObject {
							ServerAddress = Defaults.MilestoneServerAddress
						});

						SettingsDbObject MilestoneLoginSettingObject = new SettingsDbObject {
							SettingId = Defaults.MilestoneLoginSetting_Id.ToString(),
							SettingName = Defaults.MilestoneLoginSetting_Name,
							SettingValue = MilestoneLoginSettingValue
						};

						string ServerEndpointSetting = JsonConvert.SerializeObject (new ServiceEndpointObject {
							ServerAddress = Defaults.ServerHubAddress
						});

						SettingsDbObject ServerEndpointObject = new SettingsDbObject {
							SettingId = Defaults.ServerEndpointSetting_Id.ToString(),
							SettingName = Defaults.ServerEndpointSetting_Name,
							SettingValue = ServerEndpointSetting
						};

						
						string ClientEndpointSetting = JsonConvert.SerializeObject (new ClientEndpointObject {
							ServerAddress = Defaults.ClientHubUrl
						});

						SettingsDbObject ClientEndpointSettingObject = new SettingsDbObject {
							SettingId = Defaults.ClientEndpointSetting_Id.ToString(),
							SettingName = Defaults.ClientEndpointSetting_Name,
							SettingValue = ClientEndpointSetting
						};
						
						settings.Add(MilestoneLoginSettingObject);
						settings.Add(ServerEndpointObject);
						settings.Add(ClientEndpointSettingObject);

						// If this write fails, control falls through to the final return false
						// with the store's _msg.
						LocalSqliteDb.SetSettings (settings, out _msg);
						if(_msg.Success){
							return true;
						}
					} else if (savedSettings.Count > 0) {
						
						// Collects only the settings that need rewriting, so a healthy store
						// causes no write at all.
						List<SettingsDbObject> UpdateSettings = new List<SettingsDbObject>();
						SettingsDbObject MilestoneLoginSettingObject = savedSettings.Where(x => x.SettingId == Defaults.MilestoneLoginSetting_Id.ToString()).FirstOrDefault();
						// A missing row or empty value is replaced with
						// Defaults.MilestoneLoginSetting_Value as stored text, whereas a row whose
						// JSON lacks a ServerAddress is rebuilt below from
						// Defaults.MilestoneServerAddress.
						if(MilestoneLoginSettingObject == null || string.IsNullOrEmpty(MilestoneLoginSettingObject.SettingValue)) {
							MilestoneLoginSettingObject = new SettingsDbObject {
							SettingId = Defaults.MilestoneLoginSetting_Id.ToString(),
							SettingName = Defaults.MilestoneLoginSetting_Name,
							SettingValue = Defaults.MilestoneLoginSetting_Value
							};
							UpdateSettings.Add(MilestoneLoginSettingObject);
						} else {
							// A stored value of the JSON literal null deserializes to null and is
							// treated like an empty address.
							MilestoneLoginObject unpack = JsonConvert.DeserializeObject<MilestoneLoginObject>(MilestoneLoginSettingObject.SettingValue);
							if(unpack == null || string.IsNullOrEmpty(unpack.ServerAddress)){
								MilestoneLoginObject newValue = new MilestoneLoginObject();
								newValue.ServerAddress = Defaults.MilestoneServerAddress;
								MilestoneLoginSettingObject = new SettingsDbObject {
									SettingId = Defaults.MilestoneLoginSetting_Id.ToString(),
									SettingName = Defaults.MilestoneLoginSetting_Name,
									SettingValue = JsonConvert.SerializeObject(newValue)
								};
								UpdateSettings.Add(MilestoneLoginSettingObject);
							}
						}


						// Same repair rule as the login setting, with ServerEndpointSetting_Value
						// for a missing row and ServerHubAddress for an empty address.
						SettingsDbObject ServerEndpointObject = savedSettings.Where(x => x.SettingId == Defaults.ServerEndpointSetting_Id.ToString()).FirstOrDefault();
						if(ServerEndpointObject == null || string.IsNullOrEmpty(ServerEndpointObject.SettingValue)) {
							ServerEndpointObject = new SettingsDbObject {
							SettingId = Defaults.ServerEndpointSetting_Id.ToString(),
							SettingName = Defaults.ServerEndpointSetting_Name,
							SettingValue = Defaults.ServerEndpointSetting_Value
							};
							UpdateSettings.Add(ServerEndpointObject);
						} else {
							ServiceEndpointObject unpack = JsonConvert.DeserializeObject<ServiceEndpointObject>(ServerEndpointObject.SettingValue);
							if(unpack == null || string.IsNullOrEmpty(unpack.ServerAddress)){
								ServiceEndpointObject newValue = new ServiceEndpointObject();
								newValue.ServerAddress = Defaults.ServerHubAddress;
								ServerEndpointObject = new SettingsDbObject {
									SettingId = Defaults.ServerEndpointSetting_Id.ToString(),
									SettingName = Defaults.ServerEndpointSetting_Name,
									SettingValue = JsonConvert.SerializeObject(newValue)
								};
								UpdateSettings.Add(ServerEndpointObject);
							}
						}


						// Same repair rule again, using ClientEndpointSetting_Value and
						// ClientHubUrl.
						SettingsDbObject ClientEndpointSettingObject = savedSettings.Where(x => x.SettingId == Defaults.ClientEndpointSetting_Id.ToString()).FirstOrDefault();
						if(ClientEndpointSettingObject == null || string.IsNullOrEmpty(ClientEndpointSettingObject.SettingValue)) {
							ClientEndpointSettingObject = new SettingsDbObject {
							SettingId = Defaults.ClientEndpointSetting_Id.ToString(),
							SettingName = Defaults.ClientEndpointSetting_Name,
							SettingValue = Defaults.ClientEndpointSetting_Value
							};
							UpdateSettings.Add(ClientEndpointSettingObject);
						} else {
							ClientEndpointObject unpack = JsonConvert.DeserializeObject<ClientEndpointObject>(ClientEndpointSettingObject.SettingValue);
							if(unpack == null || string.IsNullOrEmpty(unpack.ServerAddress)){
								ClientEndpointObject newValue = new ClientEndpointObject();
								newValue.ServerAddress = Defaults.ClientHubUrl;
								ClientEndpointSettingObject = new SettingsDbObject {
									SettingId = Defaults.ClientEndpointSetting_Id.ToString(),
									SettingName = Defaults.ClientEndpointSetting_Name,
									SettingValue = JsonConvert.SerializeObject(newValue)
								};
								UpdateSettings.Add(ClientEndpointSettingObject);
							}
						}

						// Example: login holds a valid address, the server endpoint row is missing
						// and the client value is {"ServerAddress":""}; UpdateSettings then has
						// two entries, and one UpdateSetting call passes both to SetSettings.
						if(UpdateSettings.Count > 0) {
							UpdateSetting(UpdateSettings, out _msg);
							if(_msg.Success == false){
								return false;
							}
						}

						return true;
					}
				}
			} catch ( Exception ex ) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
			}
			return false;
		}

		/// <summary>
		/// Returns an empty list rather than throwing when the read fails, so callers can run LINQ
		/// on the result; on that path _msg.Success is false.
		/// </summary>
		public List<SettingsDbObject> GetSettings(out SqliteMessage _msg) {
			List<SettingsDbObject> savedSettings = new List<SettingsDbObject>();
			_msg = new SqliteMessage();
			try {
				savedSettings = LocalSqliteDb.GetSettings(out _msg);
			} catch ( Exception ex ) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
			}
			return savedSettings;
		}

		/// <summary>
		/// Passes the whole list to SetSettings in one call; the bool mirrors _msg.Success, with
		/// exceptions copied into _msg.
		/// </summary>
		public bool UpdateSetting(List<SettingsDbObject> settings, out SqliteMessage _msg){
			_msg = new SqliteMessage();
			try {
				LocalSqliteDb.SetSettings(settings, out _msg);
				if(_msg.Success){
					return true;
				}
			} catch ( Exception ex ) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
			}
			return false;
		}

		/// <summary>
		/// Falls back to an empty MilestoneLoginObject when no row matches or its value is empty;
		/// callers must check _msg, since a failed read also yields that empty object.
		/// </summary>
		public MilestoneLoginObject GetMilestoneLoginObject(out SqliteMessage _msg) {
			_msg = new SqliteMessage();
			MilestoneLoginObject loginObject = new MilestoneLoginObject();
			try {
				SettingsDbObject LoginSetting = GetSettings(out _msg).Where(x => x.SettingId == Defaults.MilestoneLoginSetting_Id).FirstOrDefault();
				if(LoginSetting != null && string.IsNullOrEmpty(LoginSetting.SettingValue) == false) {
					loginObject = JsonConvert.DeserializeObject<MilestoneLoginObject>(LoginSetting.SettingValue);
				}
			} catch ( Exception ex ) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
				// Unlike GetSettings and UpdateSetting, the two getters also log the failure.
				master.Logger.LogError( ex, _msg, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false );
			}
			return loginObject;
		}

		/// <summary>
		/// Same pattern for the server endpoint; HubClientManager reads ServerAddress from the
		/// result as the hub URL and treats _msg.Success false as a reason not to connect.
		/// </summary>
		public ServiceEndpointObject GetHubUrl(out SqliteMessage _msg) {
			_msg = new SqliteMessage();
			ServiceEndpointObject server = new ServiceEndpointObject();
			try {
				SettingsDbObject EndpointSetting = GetSettings(out _msg).Where(x => x.SettingId == Defaults.ServerEndpointSetting_Id).FirstOrDefault();
				if(EndpointSetting != null && string.IsNullOrEmpty(EndpointSetting.SettingValue) == false) {
					server = JsonConvert.DeserializeObject<ServiceEndpointObject>(EndpointSetting.SettingValue);
				}
			} catch ( Exception ex ) {
				_msg.Success = false;
				_msg.ExMsg = ex.Message;
				_msg.ExInnerMsg = ex.InnerException?.Message;
				master.Logger.LogError( ex, _msg, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false );
			}
			return server;
		}
	}
}
