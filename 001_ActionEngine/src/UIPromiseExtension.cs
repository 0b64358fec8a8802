/*
 * Offers promise helpers: one wraps a promise with a loading spinner and the other turns known
 * error types into UIHelper error popups.
 */
using UnityEngine;
using UnityPromise;
using SocialGaming;

public static class UIPromiseExtension {
    public static Promise<T> WithSpinner<T>(this Promise<T> promise, float delay = 0.0f) {
        SpinnerInstance spinner = null;

        // The spinner opens when this entry promise runs, and Finally dismisses it whether the
        // wrapped promise resolves or rejects.
        var entry = new Promise<object>((resolve, reject) => {
            spinner = Spinner.Open(delay);
            resolve(null);
        });

        return entry.Then(x => promise)
            .Finally(delegate {
                spinner.Dismiss();
            });
    }

    public static Promise<T> HandleErrorMessages<T>(this Promise<T> promise) {
        // Checks the error's type in order; any error matching none of them falls back to the op
        // error text for code 0.
        return promise.Catch((err) => {
            if (err is PuppyRestServerError) {
                UIHelper.OpenServerErrorMessage((PuppyRestServerError)err);
            } else if (err is StateOperationException) {
                UIHelper.OpenOpErrorMessage(((StateOperationException)err).ErrorCode);
            } else if (err is WWWClientError) {
                UIHelper.OpenConnectionErrorMessage();
            } else if (err is SocialGamingError) {
                UIHelper.OpenSocialGamingErrorMessage((SocialGamingError)err);
            } else if (err is string) {
                UIHelper.OpenCustomErrorMesage((string)err);
            } else {
                UIHelper.OpenOpErrorMessage(0);
            }

            return null;
        });
    }
}
