namespace Client.Scaffolds {
	public partial class AwsConnectionModel {
		[global::Foundation.ExportAttribute ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			if (automaticallyNotifiedObservers != null && global::System.Linq.Enumerable.Contains (automaticallyNotifiedObservers, key))
				return false;
			switch (key) {
			case "accessKeyId":
			case "quickConnectCredentialConnectionGroup":
			case "quickConnectCredentialConnectionID":
			case "quickConnectCredentialDynamicDescription":
			case "quickConnectCredentialDynamicValue":
			case "quickConnectPassword":
			case "quickConnectPrivateKeyConnectionID":
			case "quickConnectPrivateKeyData":
			case "quickConnectPrivateKeyFileName":
			case "quickConnectPrivateKeyPassPhrase":
			case "quickConnectPrivateKeyPromptForPassPhrase":
			case "quickConnectPromptForCredentials":
			case "quickConnectUsername":
			case "safeQuickConnectPassword":
			case "safeQuickConnectPrivateKeyData":
			case "safeQuickConnectPrivateKeyPassPhrase":
			case "safeSecretAccessKey":
			case "secretAccessKey":
				return false;
			}
			return true;
		}
	}
}
