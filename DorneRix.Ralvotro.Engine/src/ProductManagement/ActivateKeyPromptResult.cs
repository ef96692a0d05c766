/*
 * Carries both outcomes of the activation key prompt, the dialog button result and the key text
 * entered, so a caller gets them from a single return value.
 */
using System;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// A wrapper for return values on the activation user prompt, this way we can return the key that is passed to the users, and
    /// also validate whether it is right for confirmation purposes.
    /// </summary>
    public class ActivateKeyPromptResult
    {
        /// <summary>
        /// Result code for dialog prompt.
        /// </summary>
        /// <value>The dialog prompt result.</value>
        public DialogResult DiagResult
        {
            get;
            set;
        }

        /// <summary>
        /// The provded customer product activation key.
        /// </summary>
        /// <value>The activation key.</value>
        public String ActivationKey
        {
            // Holds whatever text the prompt supplied; nothing here checks its form.
            get;
            set;
        }
    } // end class
}
