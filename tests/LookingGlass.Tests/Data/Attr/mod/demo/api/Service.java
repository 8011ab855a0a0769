package demo.api; public interface Service {}
