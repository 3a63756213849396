#region Using

using System;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

#endregion


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	#region Payment Credit Card Object

	/// <summary>
	///  This Object stores a credit card number (this version is incomplete).
	/// </summary>
	public class PaymentCreditCard : VaultObjectBase, iVaultDataObject
	{
		// Members
        protected string nameOnCard = string.Empty;
        /// <summary>
        /// CardNumber is expected to hold only digits, with no separators, for the display mask to
        /// line up.
        /// </summary>
        protected string cardNumber = string.Empty;
        protected string paymentType = string.Empty;
        protected string expirationMonth = string.Empty;
        protected string expirationYear = string.Empty;
        protected string cvv = string.Empty;


        #region New members

        /// <summary>
        /// The authorization results are reset by Clear along with the card fields.
        /// </summary>
        private bool isAuthorizationSuccess;

        private int paymentResponseID;

        private string authorizationCode;
        #endregion

        // Constructor
        public PaymentCreditCard() { }



		//Accessors

		/// <summary>
		/// Name on the credit card.
		/// </summary>
        public string NameOnCard
        {
            get { return nameOnCard; }
            set { nameOnCard = value; }
        }

		/// <summary>
		/// Credit card number.
		/// </summary>
        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

		/// <summary>
		/// Credit card type.
		/// </summary>
        public string PaymentType
        {
            get { return paymentType; }
            set { paymentType = value; }
        }

		/// <summary>
		/// Month the credit card expires.
		/// </summary>
        public string ExpirationMonth
        {
            get { return expirationMonth; }
            set { expirationMonth = value; }
        }

		/// <summary>
		/// Year the credit card expires.
		/// </summary>
        public string ExpirationYear
        {
            get { return expirationYear; }
            set { expirationYear = value; }
        }

        public string CVV
        {
            get { return cvv; }
            set { cvv = value; }
        }

		/// <summary>
		/// This determines whether or not the credit card number is loaded in the object.
		/// </summary>
		public virtual bool Loaded
		{
			// Loaded is derived from the card number alone, so any non-empty number counts as
			// loaded.
			get{ return !string.IsNullOrEmpty(cardNumber); }
		}

        public bool IsAuthorizationSuccess
        {
            get { return isAuthorizationSuccess; }
            set { isAuthorizationSuccess = value; }
        }

        public int PaymentResponseID
        {
            get { return paymentResponseID; }
            set { paymentResponseID = value;}
        }

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

		/// <summary>
		/// Performs the save of the credit card. Not  currently
		/// implemented.
        /// Currently we do not save or store credit cards.
		/// </summary>
		public virtual void Save()
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// Laads the credit card. Not implemented.
		/// We only save the credit card once.
		/// </summary>
		public virtual void Load()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Saves the credit card to the database.
		/// </summary>
		/// <remarks>
		/// Use this method to save an object as part of processing a larger 
		/// set of database requests that need to be grouped as a single transaction. 
		/// </remarks>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Updates the object's properties with information contained in the 
		/// supplied VaultDataRow
		/// </summary>
		/// <param name="row">DataRow of data to be updated</param>
		/// <remarks></remarks>
		public virtual void SetValues (DataRowView row)
		{
			throw new NotImplementedException();
		}

		
		/// <summary>
		/// This fills in the credit card object from the database.
		/// </summary>
		/// <param name="reader">The data reader passed to the object.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			throw new NotImplementedException();
		}


        public virtual void Clear()
        {
            nameOnCard = string.Empty;
            cardNumber = string.Empty;
            paymentType = string.Empty;
            expirationMonth = string.Empty;
            expirationYear = string.Empty;
            cvv = string.Empty;

            // The authorization results are cleared too, so a reused object never reports an
            // earlier authorization.
            IsAuthorizationSuccess = false;
            PaymentResponseID = 0;
            AuthorizationCode = string.Empty;
        }

        /// <summary>
        /// The card number must be at least 11 characters for American Express and 12 for others,
        /// or String.Remove throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual string FormatCreditCardNumberForDisplay()
        {

            string formattedString =  string.Empty;          
            // The match is exact and case-sensitive. A null or unrecognised type falls to the
            // default mask.
            switch (paymentType)
            {
                case "AmericanExpress":
                    // A 15-character number keeps its last 4 characters, so the result is
                    // "XXXX-XXXXXX-X" followed by those 4.
                    formattedString = "XXXX-XXXXXX-X" + cardNumber.Remove(0,11);
                    break;
                default:
                    // A 16-character number keeps its last 4 characters, so the result is
                    // "XXXX-XXXX-XXXX-" followed by those 4.
                    formattedString = "XXXX-XXXX-XXXX-" + cardNumber.Remove(0,12);
                    break;

            }
            return formattedString;
        }
    }
#endregion
}
