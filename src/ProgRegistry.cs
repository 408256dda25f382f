/*
 * Stores program settings under a per-user registry key: a default file folder and details of the
 * last connected device for auto connect. The constructor creates or opens the program key. If
 * that fails, the key stays null and every read and write returns false, so the getters fall back
 * to defaults. Four private helpers each open a subkey for one call, read or write one string or
 * integer value, and record any exception text in _errMsg instead of throwing. The public getters
 * and setters wrap these helpers with fixed subkey and value names.
 */
using Microsoft.Win32;
using System;

namespace DalveVo
   {
   class ProgRegistry
   {
   /// <summary>
   /// Handle to the program's key under HKEY_CURRENT_USER, or null when creation failed; it stays
   /// open for the object's lifetime.
   /// </summary>
   RegistryKey    _regProgKey;

   string         _progName     = "BluetoothVue";
   string         _companyName  = "ZalreBex";
   /// <summary>
   /// Holds the message of the last registry exception; a later successful call does not clear it.
   /// </summary>
   string         _errMsg = "";

   public ProgRegistry()
      {
      CheckCreateProgKey();
      }

   void CheckCreateProgKey()
      {
      try
         {
         _regProgKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + _companyName + "\\" + _progName);
         }
      catch (Exception error)
         {
         _errMsg = string.Format("Error opening registry {0}", error.Message);
         _regProgKey = null;
         }
      }

   bool   WriteStringToReg(string strSubKey, string strName, string strValue)
      {
      RegistryKey result = null;
      bool  bReturn = false;

      if (_regProgKey == null)
         return false;

      try
         {
         // CreateSubKey is used rather than OpenSubKey, so the first write also creates the
         // subkey, and the key it returns is writable.
         result = _regProgKey.CreateSubKey(strSubKey);
         if (result != null)
            {
            result.SetValue(strName, strValue);
            bReturn = true;
            }
         }
      catch (Exception error)
         {
         _errMsg = string.Format("Error writing to registry {0} {1} {2} {3}", strSubKey, strName, strValue, error.Message);
         }
      // The subkey is closed, so each read or write holds no handle past its call.
      if (result != null)
         result.Close();
      return bReturn;
      }

   bool   ReadStringFromReg(string strSubKey, string strName, out string strValue)
      {
      RegistryKey result = null;
      object      regValue;
      bool        bReturn = false;

      strValue = "";
      if (_regProgKey == null)
         return false;

      try
         {
         // OpenSubKey returns null for a missing subkey, which leaves the result false and
         // strValue empty.
         result = _regProgKey.OpenSubKey(strSubKey);
         if (result != null)
            {
            regValue = result.GetValue(strName);
            if (regValue != null)
               {
               // A value stored as another type makes this cast throw; the catch records it, and
               // the method returns false with strValue still empty.
               strValue = (string)regValue;
               bReturn = true;
               }
            }
         }
      catch (Exception error)
         {
         _errMsg = string.Format("Error reading from registry {0} {1} {2}", strSubKey, strName, error.Message);
         }
      if (result != null)
         result.Close();
      return bReturn;
      }

   // accepts integer values for certain keys (auto connect)
   bool   WriteIntToReg(string strSubKey, string strName, int iValue)
      {
      RegistryKey result = null;
      bool  bReturn = false;

      if (_regProgKey == null)
         return false;

      try
         {
         result = _regProgKey.CreateSubKey(strSubKey);
         if (result != null)
            {
            result.SetValue(strName, iValue);
            bReturn = true;
            }
         }
      catch (Exception error)
         {
         _errMsg = string.Format("Error writing to registry {0} {1} {2} {3}", strSubKey, strName, iValue, error.Message);
         }
      if (result != null)
         result.Close();
      return bReturn;
      }

   // accepts integer values for certain keys (auto connect)
   bool   ReadIntFromReg(string strSubKey, string strName, out int iValue)
      {
      RegistryKey result = null;
      object      regValue;
      bool        bReturn  = false;

      iValue = 0;
      if (_regProgKey == null)
         return false;

      try
         {
         result = _regProgKey.OpenSubKey(strSubKey);
         if (result != null)
            {
            regValue = result.GetValue(strName);
            if (regValue != null)
               {
               // Unboxing works only on a stored DWORD; a string or QWORD value throws, is caught,
               // and leaves iValue at 0.
               iValue  = (int)regValue;
               bReturn = true;
               }
            }
         }
      catch (Exception error)
         {
         _errMsg = string.Format("Error reading from registry {0} {1} {2}", strSubKey, strName, error.Message);
         }
      if (result != null)
         result.Close();
      return bReturn;
      }

   public void    GetDefaultFileDir(out string strDir)
      {
      // Falls back to the user's Documents folder when no folder was saved.
      if ( !ReadStringFromReg("DEFAULTS", "DEF_FOLDER", out strDir) )
         strDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
      }

   public void    SetDefaultFileDir(string strDir)
      {
      // Ensures a trailing backslash: "C:\Logs" has its last backslash at 2 of 7 characters and
      // gains one, while "C:\Logs\" is stored unchanged. An empty string stays empty, since -1 is
      // not less than -1.
      if (strDir.LastIndexOf("\\") < strDir.Length-1)
         strDir += "\\";
      WriteStringToReg("DEFAULTS", "DEF_FOLDER", strDir);
      }

   // Auto Connect
   public int    GetLastConnectedKind()
      {
      // Returns 0 when nothing was stored or the read failed.
      if( !ReadIntFromReg("LAST_CONNECTED", "DEV_INFO_KIND", out int iDevKind) )
         iDevKind = 0;
      return iDevKind;
      }

   public void    SetLastConnectedKind(int iDevKind)
      {
      WriteIntToReg("LAST_CONNECTED", "DEV_INFO_KIND", iDevKind);
      }

   public void    GetAutoConnectId(out string strId)
      {
      // An unset Id comes back as an empty string, as in the name, model and serial getters.
      if ( !ReadStringFromReg("LAST_CONNECTED", "DEV_INFO_ID", out strId) )
         strId = "";
      }

   public void    SetAutoConnectId(string strId)
      {
      WriteStringToReg("LAST_CONNECTED", "DEV_INFO_ID", strId);
      }

   public void    GetAutoConnectName(out string strName)
      {
      if ( !ReadStringFromReg("LAST_CONNECTED", "DEV_NAME", out strName) )
         strName = "";
      }

   public void    SetAutoConnectName(string strName)
      {
      WriteStringToReg("LAST_CONNECTED", "DEV_NAME", strName);
      }

   public void    GetAutoConnectModel(out string strModel)
      {
      if ( !ReadStringFromReg("LAST_CONNECTED", "DEV_MODEL", out strModel) )
         strModel = "";
      }

   public void    SetAutoConnectModel(string strModel)
      {
      WriteStringToReg("LAST_CONNECTED", "DEV_MODEL", strModel);
      }

   public void    GetAutoConnectSerial(out string strSerial)
      {
      if ( !ReadStringFromReg("LAST_CONNECTED", "DEV_SERIAL", out strSerial) )
         strSerial = "";
      }

   public void    SetAutoConnectSerial(string strSerial)
      {
      WriteStringToReg("LAST_CONNECTED", "DEV_SERIAL", strSerial);
      }

   public bool    GetAttemptAutoConnect()
      {
      bool  bConnect = false;

      // Only a stored 1 turns auto connect on; 0, any other number or a missing value gives false.
      if ( ReadIntFromReg("LAST_CONNECTED", "DEV_AUTO_LOAD", out int iAutoLoad) )
         bConnect = (iAutoLoad == 1) ? true : false;
      return bConnect;
      }


   public void    SetAttemptAutoConnect(bool bAutoLoad)
      {
      // Stored as the integer 1 or 0 so that GetAttemptAutoConnect can read it back with
      // ReadIntFromReg.
      WriteIntToReg("LAST_CONNECTED", "DEV_AUTO_LOAD", bAutoLoad ? 1 : 0);
      }

   }
   }
