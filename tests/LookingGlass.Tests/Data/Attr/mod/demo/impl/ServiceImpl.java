package demo.impl; public class ServiceImpl implements demo.api.Service {}
