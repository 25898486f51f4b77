/*
 * Action filter that copies chosen query parameters of a request into the log context and the
 * current trace before the action runs.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Jalvavik.Monitoring;

namespace Jalvavik.Api.Monitoring;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class MonitorQueryParamsAttribute : ActionFilterAttribute
{
    private readonly string[] _queryParamNames;

    public MonitorQueryParamsAttribute(string[] queryParamNames)
    {
        _queryParamNames = queryParamNames;
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Contains on the string array compares names exactly and case-sensitively, so "ID" in the
        // URL does not match "id"; unlisted parameters are ignored.
        var queryParams = context.HttpContext.Request.Query
            .Where(p => _queryParamNames.Contains(p.Key));

        // For ?id=5 with names ["id"], this pushes "req.query.id" here and tags
        // "http.request.query.id" below.
        MonitoringLogContext.PushProperties(queryParams.Select(p => ("req.query." + p.Key, (object) p.Value)).ToArray());

        MonitoringService.Instance.AddTraceTags(queryParams
            .Select(p => ("http.request.query." + p.Key, (object) p.Value)).ToArray());

        base.OnActionExecuting(context);
    }
}
