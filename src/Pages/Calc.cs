/*
 * Shows a modal calculator page and returns a task that completes with the whole-number result
 * once the user enters a valid formula.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NavWMS.Pages
{
    public static class Calc
    {
        /// <summary>
        /// Shows a modal calculator; gives the whole number that the calculation (such as 12*4) comes to.
        /// </summary>
        public static Task<int> InputBox(INavigation navigation)
        {
            TaskCompletionSource<int> Result = new TaskCompletionSource<int>();
            Entry Formula = new Entry { FontSize = 16, Placeholder = "12*4" };
            Button Ok = new Button { Text = "Calculer" };
            ContentPage Page = new ContentPage
            {
                Title = "Calculatrice",
                Content = new StackLayout { Margin = 10, Children = { new Label { Text = "Calcul :" }, Formula, Ok } }
            };

            Ok.Clicked += async (sender, e) =>
            {
                int Qty;
                try
                {
                    // DataTable.Compute evaluates the text as an expression, so "12*4" gives 48;
                    // Convert.ToInt32 rounds a fractional result, and bad syntax or a result too
                    // large for an int lands in the catch.
                    Qty = Convert.ToInt32(new DataTable().Compute(Formula.Text, null));
                }
                catch (Exception)
                {
                    await Page.DisplayAlert("Erreur", "Le calcul saisi n'est pas valide.", "OK");
                    return;
                }
                // The modal is closed before the result is set, so the awaiting caller resumes
                // with the calculator gone; after an error the page stays open and the task stays
                // pending.
                await navigation.PopModalAsync();
                Result.SetResult(Qty);
            };

            navigation.PushModalAsync(Page);
            return Result.Task;
        }
    }
}
