// The names the documents core, the editor and the RTF serializer use for the licence record.
global using LicenseKey = LicenseRecord;
global using LicenseInfo = LicenseRecord;
