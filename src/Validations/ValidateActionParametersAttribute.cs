/*
 * Runs data-annotation checks declared directly on action method parameters by reading each
 * parameter's attributes before the action executes. Failures are only added to ModelState; the
 * filter sets no result, so the action still runs and must inspect ModelState itself.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace BRINOVIO.Common.Validations
{
    public class ValidateActionParametersAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            // Other descriptor kinds expose no MethodInfo here, so they pass through without these
            // checks.
            if (context.ActionDescriptor is ControllerActionDescriptor desc)
            {
                foreach (ParameterInfo parameter in desc.MethodInfo.GetParameters())
                {
                    object parameterValue = null;
                    // A parameter missing from ActionArguments is checked as null, so a Required
                    // attribute on it records an error.
                    if (context.ActionArguments.ContainsKey(parameter.Name))
                    {
                        parameterValue = context.ActionArguments[parameter.Name];
                    }
                    EvaluateValidationAttributes(parameter, parameterValue, context.ModelState);
                }
            }
            base.OnActionExecuting(context);
        }

        private void EvaluateValidationAttributes(ParameterInfo parameter, object parameterValue, Microsoft.AspNetCore.Mvc.ModelBinding.ModelStateDictionary modelState)
        {
            foreach (var attributeData in parameter.CustomAttributes)
            {
                // Attributes that are not ValidationAttribute are skipped; the error message is
                // formatted with the parameter name as the display name.
                if (parameter.GetCustomAttribute(attributeData.AttributeType) is ValidationAttribute validationAttribute)
                {
                    if (!validationAttribute.IsValid(parameterValue))
                    {
                        modelState.AddModelError(parameter.Name, validationAttribute.FormatErrorMessage(parameter.Name));
                    }
                }
            }
        }


    }
}
