// Stand-in for the front program: the host services that the plug-in is given, kept in memory,
// and the cashier's actions that the host example's commands run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public sealed class FrontProgram : IOperationService, INotificationService, IPluginIntegrationService
    {
        private readonly Subject<(IReceiptPrinter Printer, IViewManager ViewManager)> _cafeSessionOpening =
            new Subject<(IReceiptPrinter Printer, IViewManager ViewManager)>();
        private readonly Subject<(IReceiptPrinter Printer, IViewManager ViewManager)> _cafeSessionClosing =
            new Subject<(IReceiptPrinter Printer, IViewManager ViewManager)>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged =
            new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> _kitchenOrderChanged =
            new Subject<EntityChangedEventArgs<IKitchenOrder>>();

        private readonly ConcurrentDictionary<Guid, Order> _orders = new ConcurrentDictionary<Guid, Order>();
        private readonly Dictionary<Guid, KitchenOrder> _kitchenOrders = new Dictionary<Guid, KitchenOrder>();
        private readonly List<IPaymentProcessor> _paymentSystems = new List<IPaymentProcessor>();
        private readonly List<IChequeTaskProcessor> _chequeTaskProcessors = new List<IChequeTaskProcessor>();
        private readonly List<Action<IViewManager>> _menuButtons = new List<Action<IViewManager>>();
        private readonly Desk _desk = new Desk();
        private readonly JsonSerializer _serializer;

        private readonly string _folder;
        private readonly string _dataDirectory;
        private readonly Entity _hostTerminal;
        private readonly Entity _terminalsGroup;
        private readonly List<Category> _categories;
        private readonly List<Product> _products;
        private int _revision;

        /// <summary>
        /// Reads front.json in the folder: the host terminal, its group, the categories and the
        /// products. The plug-in's files go to PluginData inside the folder.
        /// </summary>
        public FrontProgram(string folder)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "front.json")));

            _folder = folder;
            _dataDirectory = Directory.CreateDirectory(Path.Combine(folder, "PluginData")).FullName;
            _hostTerminal = new Entity { Id = (Guid)data["hostTerminalId"] };
            _terminalsGroup = new Entity { Id = (Guid)data["terminalGroupId"] };
            _categories = data["categories"].ToObject<List<Category>>();
            _products = data["products"].ToObject<List<Product>>();
            _products.ForEach(product => product.Category = _categories.FirstOrDefault(c => c.Id == product.CategoryId));
            _serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ItemConverter(this) } });
        }

        public IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionOpening => _cafeSessionOpening;

        public IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionClosing => _cafeSessionClosing;

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;

        public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => _kitchenOrderChanged;

        public IOrder GetOrderById(Guid orderId) => _orders[orderId];

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed)
        {
            return _orders.Values.Where(order => (includeDeleted || order.Status != OrderStatus.Deleted)
                                                 && (includeClosed || order.Status != OrderStatus.Closed))
                          .ToList();
        }

        public IEntity GetHostTerminal() => _hostTerminal;

        /// <summary>
        /// The host terminal's own id finds its group too.
        /// </summary>
        public IEntity GetTerminalsGroupById(Guid id)
        {
            if (id == _terminalsGroup.Id || id == _hostTerminal.Id)
                return _terminalsGroup;

            throw new KeyNotFoundException($"No terminals group {id}");
        }

        public IReadOnlyList<IProductCategory> GetProductCategories() => _categories;

        public IReadOnlyList<IProduct> GetAllProducts() => _products;

        /// <summary>
        /// The host shows such a warning to the cashier on screen; this stub only writes it to the
        /// console and ignores the duration apart from printing it.
        /// </summary>
        public void AddWarningMessage(string message, string title, TimeSpan duration)
        {
            Console.WriteLine($"Warning from {title} for {duration.TotalSeconds} s: {message}");
        }

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
        {
            return Register(_paymentSystems, paymentProcessor, $"payment system {paymentProcessor.PaymentSystemName}");
        }

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor)
        {
            return Register(_chequeTaskProcessors, chequeTaskProcessor, $"cheque-task processor {chequeTaskProcessor.GetType().Name}");
        }

        public string GetDataStorageDirectoryPath() => _dataDirectory;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> onClick)
        {
            return Register(_menuButtons, onClick, $"plug-ins menu button {caption}");
        }

        private static IDisposable Register<T>(List<T> list, T item, string name)
        {
            list.Add(item);
            Console.WriteLine($"Added {name}");

            return Disposable.Create(() =>
            {
                list.Remove(item);
                Console.WriteLine($"Removed {name}");
            });
        }

        public void OpenShift() => _cafeSessionOpening.OnNext((_desk, _desk));

        public void CloseShift() => _cafeSessionClosing.OnNext((_desk, _desk));

        /// <summary>
        /// Adds or replaces the order in the JSON file (a delivery order when it has a deliveryId)
        /// with the next revision.
        /// </summary>
        public Order ChangeOrder(string file)
        {
            var json = JObject.Parse(File.ReadAllText(Path.Combine(_folder, file)));
            var order = (Order)json.ToObject(json["deliveryId"] == null ? typeof(Order) : typeof(DeliveryOrder), _serializer);

            lock (_orders)
            {
                order.Revision = ++_revision;
                _orders[order.Id] = order;
            }

            Console.WriteLine($"Order {order.Id} is at revision {order.Revision}");
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));

            return order;
        }

        public void ChangeKitchenOrder(Guid orderId)
        {
            if (!_kitchenOrders.TryGetValue(orderId, out var kitchenOrder))
                _kitchenOrders[orderId] = kitchenOrder = new KitchenOrder { Id = Guid.NewGuid(), BaseOrderId = orderId };

            _kitchenOrderChanged.OnNext(new EntityChangedEventArgs<IKitchenOrder>(kitchenOrder));
        }

        /// <summary>
        /// Pays the sum for the order with each registered payment system, as a cashier would.
        /// </summary>
        public void Pay(Guid orderId, decimal sum)
        {
            var order = _orders[orderId];

            foreach (var system in _paymentSystems.ToList())
            {
                var paymentTypeId = Guid.NewGuid();

                system.CollectData(order.Id, paymentTypeId, _desk, _desk, _desk, _desk);
                system.OnPaymentAdded(order, _desk, _desk, this, _desk, _desk, _desk);

                if (system.CanPaySilently(sum, order.Id, paymentTypeId, _desk))
                    system.PaySilently(sum, order, _desk, Guid.NewGuid(), _desk, _desk, _desk, _desk);
                else
                    system.Pay(sum, order, _desk, Guid.NewGuid(), _desk, _desk, this, _desk, _desk, _desk);

                Console.WriteLine($"Paid {sum} for order {order.Id} with {system.PaymentSystemName}");
            }
        }

        /// <summary>
        /// Prints a cheque, with each registered cheque-task processor called before and after.
        /// </summary>
        public void PrintCheque()
        {
            var cheque = new ChequeTask();

            foreach (var processor in _chequeTaskProcessors.ToList())
                processor.BeforeDoCheckAction(cheque, _desk, new CashRegisterChequeExtensions(), _desk);

            Console.WriteLine("Cheque printed");

            foreach (var processor in _chequeTaskProcessors.ToList())
                processor.AfterDoCheckAction(cheque, new PostResult(), _desk, _desk);
        }

        /// <summary>
        /// Reads an order item: with productId a product item, with compoundProductId a compound
        /// item, else a service item.
        /// </summary>
        private sealed class ItemConverter : JsonConverter
        {
            private readonly FrontProgram _front;

            public ItemConverter(FrontProgram front)
            {
                _front = front;
            }

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(IOrderRootItem);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                var json = JObject.Load(reader);
                var item = json["productId"] != null
                    ? new ProductItem { Product = FindProduct(json["productId"]) }
                    : json["compoundProductId"] != null
                        ? new CompoundItem { PrimaryComponent = new Component { Product = FindProduct(json["compoundProductId"]) } }
                        : (Entity)new ServiceItem();

                serializer.Populate(json.CreateReader(), item);

                return item;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            private IProduct FindProduct(JToken id) => _front._products.First(product => product.Id == (Guid)id);
        }
    }
}
