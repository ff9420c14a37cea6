// Own result codes of the API responses; the negative ones are the codes the login service answers with.
namespace Valvanix.API.Response
{
    public enum DWErrorCode
    {
        SUCCESS = 0,
        GENERIC_ERROR = 1,
        HTTP_ERROR = 2,
        HTTP_TIMEOUT = 3,
        HTTP_ABORTED = 4,
        USER_LOGIN_WRONG = 5,
        PIN_MUST_DIFFERENT = 6,
        UserPassFailed = -1,
        AccountBlocked = -2,
        Maintenence = -3,
        AGENT_LOCKED = -4,
        WRONG_VALIDATION = -5,
        ERROR_CONNECTION = -6,
        ACCOUNT_PROCESS_VALIDATION = -7,
        WarningBlock = -8
    }
}
