/*
 * Reads product categories and products from the front API, maps each one to the MineTra client
 * models and sends each list under its own retry policy. Each TrySend method builds its list once,
 * then runs the matching private Send method inside a Polly policy that waits 25 seconds between
 * tries and retries up to 75 times. A send succeeds only on a 204 No Content reply; any other
 * outcome becomes a TimeoutException that the policy retries. When the retries run out, the last
 * exception is caught and logged, so the send itself never throws out of either public method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Plugin.App.Interfaces;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using Polly;
using Resto.Front.Api;
using Serilog;
using System.Net.WebSockets;

namespace Plugin.App.Services
{
    public sealed class NomenclatureService: INomenclatureService
    {
        private readonly IOperationService _operationService;
        private readonly INomenclatureClient _nomenclatureClient;
        private readonly ILogger _logger;

        public NomenclatureService(IOperationService operationService, INomenclatureClient nomenclatureClient, ILogger logger)
        {
            _operationService = operationService;
            _nomenclatureClient = nomenclatureClient;
            _logger = logger;
        }

        /// <summary>
        /// A thrown exception turns into TimeoutException, which is what the retry policy in
        /// TrySendItems handles; a non-204 reply returns false, which TrySendItems retries too.
        /// </summary>
        private bool SendItems(List<Item> items)
        {
            try
            {
                var response = _nomenclatureClient.SendItems(items);
                // Only 204 No Content counts as success; any other status, including 200, gives
                // false.
                var success = response.StatusCode == HttpStatusCode.NoContent;
                
                if (success)
                {
                    // Success is logged with the list size. A failure shows up in the retry
                    // callback or in the final catch.
                    _logger.Information("Попытка отправить {Count} блюд закончилась успешно", items.Count());
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Ошибка при попытке отправить блюда: {ErrorMessage}", ex.Message);
                throw new TimeoutException();
            }
        }
        
        public void TrySendItems()
        {
            // The list is read once, before the policy runs, so every attempt resends the same
            // list even if products change during the retries.
            var items = GetItems();
            // Handles TimeoutException only. One first try plus 75 retries gives 76 attempts, with
            // up to 75 × 25 s = 1875 s (about 31 minutes) of waiting in total.
            var retryPolicy = Policy.Handle<TimeoutException>()
                                    .WaitAndRetry(75, retryAttempt => TimeSpan.FromSeconds(25),
                                        (ex, timeSpan, retryNumber, context) =>
                                        {
                                            // Runs before each wait; retryNumber goes from 1 to
                                            // 75.
                                            _logger.Information(
                                                "Order sending failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                                ex.GetType(), ex.Message, timeSpan, retryNumber
                                            );
                                        });
            try
            {
                // A non-204 reply is retried like a thrown exception.
                retryPolicy.Execute(() =>
                {
                    if (!SendItems(items)) throw new TimeoutException();
                });
            }
            catch (Exception ex)
            {
                // Reached only after the last retry fails. It writes through Serilog's static Log
                // rather than the injected _logger.
                Log.Error(ex,"Items sending failed.: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// Unlike SendItems, this catches every exception and returns false; TrySendCategories
        /// retries a false result.
        /// </summary>
        private bool SendCategories(List<Category> categories)
        {
            try
            {
                var response = _nomenclatureClient.SendCategories(categories);
                var success = response.StatusCode == HttpStatusCode.NoContent;
                
                if (success)
                {
                    _logger.Information("Попытка отправить {Count} категорий закончилась успешно", categories.Count());
                }

                return success;
            }
            catch (Exception ex)
            {
                // The exception is logged here with its message and reaches the caller only as
                // false.
                _logger.Error(ex, "Ошибка при попытке отправить категории: {ErrorMessage}", ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// The policy retries on TimeoutException or WebSocketException; a false result from
        /// SendCategories, a non-204 reply or an exception, is retried as a TimeoutException.
        /// </summary>
        public void TrySendCategories()
        {
            var categories = GetCategories();
            var retryPolicy = Policy.Handle<TimeoutException>().Or<WebSocketException>()
                                    .WaitAndRetry(75, retryAttempt => TimeSpan.FromSeconds(25),
                                        (ex, timeSpan, retryNumber, context) =>
                                        {
                                            _logger.Information(
                                                "Order sending failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                                ex.GetType(), ex.Message, timeSpan, retryNumber
                                            );
                                        });
            try
            {
                retryPolicy.Execute(() =>
                {
                    if (!SendCategories(categories)) throw new TimeoutException();
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex,"Categories sending failed.: {ErrorMessage}", ex.Message);
            }
        }
        
        private List<Category> GetCategories()
        {
            // Maps every category the operation service returns, in the order returned. An empty
            // result is still sent as an empty list.
            var categoryMapped = _operationService.GetProductCategories()
                                       .Select(x => new Category(x))
                                       .ToList();

            _logger.Information("Получен список из {Count} категорий", categoryMapped.Count);

            return categoryMapped;
        }

        private List<Item> GetItems()
        {
            // Maps every product from GetAllProducts to one Item each, with no filtering.
            var itemsMapped = _operationService.GetAllProducts()
                                 .Select(x => new Item(x))
                                 .ToList();

            _logger.Information("Получен список из {Count} блюд", itemsMapped.Count);
            
            return itemsMapped;
        }
    }
}
