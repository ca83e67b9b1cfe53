using System;

namespace Daldevel.RemoteDesktopManager
{
    public interface IPasswordVaultManagerCredentialProvider
    {
        /// <summary>
        /// Return a xml list with the type of providers
        /// </summary>
        /// <returns>XmlItemList</returns>
        //
        // <Items>
        //   <Item>
        //     <Name>Provider1</Name>
        //     <Labels>Type, Vault</Labels>
        //   </Item>
        //   <Item>
        //     <Name>Provider2</Name>
        //     <Labels>Type, Vault</Labels>
        //   </Item>
        // </Items>
        //
        string GetItems();

        /// <summary>
        /// Takes a string and returns a string; this interface fixes the format of neither.
        /// </summary>
        string GetItemData(string data);
    }
}
