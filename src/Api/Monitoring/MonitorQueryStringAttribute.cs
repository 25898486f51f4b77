/*
 * Action filter that records the request's whole raw query string, under the one key "req.query",
 * as both a log-context property and a trace tag before the action runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Jalvavik.Monitoring;

namespace Jalvavik.Api.Monitoring;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class MonitorQueryStringAttribute : ActionFilterAttribute
{
    public MonitorQueryStringAttribute()
    {
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // QueryString keeps its leading '?' and is empty when the request has no query.
        QueryString queryString = context.HttpContext.Request.QueryString;
        MonitoringLogContext.PushProperties(("req.query", queryString));
        MonitoringService.Instance.AddTraceTags(("req.query", queryString));

        base.OnActionExecuting(context);
    }
}
